// Stand-in for Acr.UserDialogs: alerts, action sheets and date/time prompts are handed on to the current
// Xamarin.Forms page (DisplayAlert, DisplayActionSheet, DisplayPromptAsync); the loader and toasts are kept in
// UserDialogs.LoadingTitle and UserDialogs.Toasts, which the device prints. Only the members the app uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        static readonly object _lock = new object();
        static readonly List<string> _toasts = new List<string>();
        static string _loadingTitle;

        public static IUserDialogs Instance { get; } = new UserDialogsImpl();

        /// <summary>
        /// Nothing to set up: dialogs go through the Forms page on screen.
        /// </summary>
        public static void Init(object activity)
        {
        }

        /// <summary>
        /// The title of the loader on screen (empty when it has none), or null when no loader is shown.
        /// </summary>
        public static string LoadingTitle
        {
            get { lock (_lock) return _loadingTitle; }
            internal set { lock (_lock) _loadingTitle = value; }
        }

        /// <summary>
        /// The text of every toast shown since the app started, oldest first.
        /// </summary>
        public static IReadOnlyList<string> Toasts
        {
            get { lock (_lock) return _toasts.ToArray(); }
        }

        internal static void AddToast(string text)
        {
            lock (_lock) _toasts.Add(text);
        }
    }

    public interface IUserDialogs
    {
        IDisposable Toast(ToastConfig config);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IDisposable Alert(string message, string title = null, string okText = null);
        IDisposable ActionSheet(ActionSheetConfig config);
        Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null);
        Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null);
        Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null);
        Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null);
    }

    public enum MaskType
    {
        Black
    }

    public enum ToastPosition
    {
        Bottom
    }

    public class ToastAction
    {
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; }
        public TimeSpan Duration { get; private set; } = TimeSpan.FromSeconds(3);
        public ToastPosition Position { get; private set; } = ToastPosition.Bottom;
        public Action<ToastAction> Action { get; private set; }

        public ToastConfig SetDuration(TimeSpan duration)
        {
            Duration = duration;
            return this;
        }

        public ToastConfig SetPosition(ToastPosition position)
        {
            Position = position;
            return this;
        }

        public ToastConfig SetAction(Action<ToastAction> action)
        {
            Action = action;
            return this;
        }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action, string itemIcon)
        {
            Text = text;
            Action = action;
            ItemIcon = itemIcon;
        }

        public string Text { get; }
        public Action Action { get; }
        public string ItemIcon { get; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; private set; }
        public bool UseBottomSheet { get; private set; }
        public IList<ActionSheetOption> Options { get; } = new List<ActionSheetOption>();
        public ActionSheetOption Destructive { get; private set; }

        public ActionSheetConfig SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public ActionSheetConfig SetUseBottomSheet(bool useBottomSheet)
        {
            UseBottomSheet = useBottomSheet;
            return this;
        }

        public ActionSheetConfig Add(string text, Action action = null, string icon = null)
        {
            Options.Add(new ActionSheetOption(text, action, icon));
            return this;
        }

        public ActionSheetConfig SetDestructive(string text = null, Action action = null, string icon = null)
        {
            Destructive = new ActionSheetOption(text, action, icon);
            return this;
        }
    }

    public class DatePromptConfig
    {
        public string Title { get; set; }
        public DateTime? SelectedDate { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public class TimePromptConfig
    {
        public string Title { get; set; }
        public TimeSpan? SelectedTime { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public class TimePromptResult
    {
        public TimePromptResult(bool ok, TimeSpan selectedTime)
        {
            Ok = ok;
            SelectedTime = selectedTime;
        }

        public bool Ok { get; }
        public TimeSpan SelectedTime { get; }
    }

    class UserDialogsImpl : IUserDialogs
    {
        const string DateFormat = "yyyy-MM-dd";
        const string TimeFormat = "HH:mm";

        /// <summary>
        /// The page on screen: the top modal page, else the main page, going down through the detail of a
        /// flyout page, the current page of a navigation or tabbed page.
        /// </summary>
        static Page CurrentPage
        {
            get
            {
                var page = Application.Current.MainPage;
                var modal = page.Navigation.ModalStack.LastOrDefault();
                if (modal != null)
                    page = modal;
                while (true)
                {
                    if (page is FlyoutPage flyout)
                        page = flyout.Detail;
                    else if (page is NavigationPage navigation && navigation.CurrentPage != null)
                        page = navigation.CurrentPage;
                    else if (page is TabbedPage tabbed && tabbed.CurrentPage != null)
                        page = tabbed.CurrentPage;
                    else
                        return page;
                }
            }
        }

        /// <summary>
        /// Only the message is recorded here. The duration, position and action set on the config
        /// are ignored, whereas the library shows the toast for that duration with its action
        /// button.
        /// </summary>
        public IDisposable Toast(ToastConfig config)
        {
            UserDialogs.AddToast(config.Message);
            return new Disposable();
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            UserDialogs.LoadingTitle = title ?? string.Empty;
        }

        public void HideLoading()
        {
            UserDialogs.LoadingTitle = null;
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Device.BeginInvokeOnMainThread(() => CurrentPage.DisplayAlert(title, message, okText ?? "Ok"));
            return new Disposable();
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var buttons = config.Options.Select(o => o.Text).ToArray();
                var chosen = await CurrentPage.DisplayActionSheet(config.Title, null, config.Destructive?.Text, buttons);
                if (chosen == null)
                    return;
                // Choices are matched back by their text. With two options of the same text, only
                // the first one's action runs, and an option whose text equals the destructive
                // text runs the destructive action. The library instead runs the action of the
                // button actually tapped.
                var option = config.Destructive != null && chosen == config.Destructive.Text
                    ? config.Destructive
                    : config.Options.FirstOrDefault(o => o.Text == chosen);
                option?.Action?.Invoke();
            });
            return new Disposable();
        }

        /// <summary>
        /// Unlike the library, this ignores cancelToken and shows no date picker; the user types
        /// the date as yyyy-MM-dd. A cancel (null text) or an entry that fails to parse, such as
        /// "tomorrow", gives Ok false with the preselected date.
        /// </summary>
        public async Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            var selected = config.SelectedDate ?? DateTime.Now;
            var text = await Prompt(config.Title, DateFormat, config.OkText, config.CancelText, selected.ToString(DateFormat, CultureInfo.InvariantCulture));
            var ok = DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
            return new DatePromptResult(ok, ok ? date : selected);
        }

        public Task<DatePromptResult> DatePromptAsync(string title = null, DateTime? selectedDate = null, CancellationToken? cancelToken = null)
        {
            return DatePromptAsync(new DatePromptConfig { Title = title, SelectedDate = selectedDate }, cancelToken);
        }

        public async Task<TimePromptResult> TimePromptAsync(TimePromptConfig config, CancellationToken? cancelToken = null)
        {
            var selected = config.SelectedTime ?? DateTime.Now.TimeOfDay;
            // The TimeSpan becomes a DateTime through its ticks only so it can be formatted as
            // HH:mm. For example, 9 h 5 min shows as 09:05, and a span of a day or more shows only
            // its time of day.
            var text = await Prompt(config.Title, TimeFormat, config.OkText, config.CancelText, new DateTime(selected.Ticks).ToString(TimeFormat, CultureInfo.InvariantCulture));
            var ok = DateTime.TryParseExact(text, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var time);
            // TimeOfDay drops the date part that TryParseExact fills in, leaving only hours and
            // minutes.
            return new TimePromptResult(ok, ok ? time.TimeOfDay : selected);
        }

        public Task<TimePromptResult> TimePromptAsync(string title = null, TimeSpan? selectedTime = null, CancellationToken? cancelToken = null)
        {
            return TimePromptAsync(new TimePromptConfig { Title = title, SelectedTime = selectedTime }, cancelToken);
        }

        /// <summary>
        /// A text prompt whose message names the expected format; null when it is cancelled.
        /// </summary>
        static Task<string> Prompt(string title, string format, string okText, string cancelText, string initialValue)
        {
            return Device.InvokeOnMainThreadAsync(() => CurrentPage.DisplayPromptAsync(title ?? string.Empty, format, okText, cancelText, format, -1, null, initialValue));
        }

        /// <summary>
        /// A shown Forms dialog cannot be taken back, so disposing does nothing.
        /// </summary>
        class Disposable : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
