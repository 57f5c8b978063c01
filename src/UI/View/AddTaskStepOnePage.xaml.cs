/*
 * Handles the first step of adding a task. Taps on four layouts either send a MessagingCenter
 * message for a subscriber to act on (language, work type) or open a date prompt followed by a
 * time prompt to set the From or To value. The From and To labels hold these values as text in
 * "dd/MM/yyyy hh:mm tt" form, and each picker reloads both string fields from them before it
 * starts. After a pick the text is written back to the label and sent as "FromTimeClicked" or
 * "ToTimeClicked". The To picker refuses a value earlier than From: it shows a toast and returns
 * without changing the label.
 */
using System;
using System.CodeDom.Compiler;
using Acr.UserDialogs;
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DateTime = System.DateTime;
using Image = Xamarin.Forms.Image;
using ScrollView = Xamarin.Forms.ScrollView;
using StackLayout = Xamarin.Forms.StackLayout;
using TimeSpan = System.TimeSpan;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
	public partial class AddTaskStepOnePage : StackLayout
	{
		private TapGestureRecognizer _tgrLanguageClick;
		private TapGestureRecognizer _tgrToClick;
		private TapGestureRecognizer _tgrFromClick;
		private TapGestureRecognizer _tgrWorkType;
		/// <summary>
		/// Mirrors of the From and To label text; each picker refreshes them from the labels on
		/// open, so the labels decide the starting value.
		/// </summary>
		private string _toDateTime;
		private string _fromDateTime;

		#region CONSTRUCTOR      
		public AddTaskStepOnePage()
		{
			// Must run first because SetTapGesture and LoadUILabel use the named XAML elements it
			// creates.
			InitializeComponent();
			SetTapGesture();
			LoadUILabel();
		}
		#endregion
		#region METHODS  

		private void SetTapGesture()
		{
			_tgrLanguageClick = new TapGestureRecognizer();
			_tgrLanguageClick.Tapped += OpenLanguageDialog;
			LayLang.GestureRecognizers.Add(_tgrLanguageClick);

			_tgrToClick = new TapGestureRecognizer();
			_tgrToClick.Tapped += OpenToTimePicker;
			LayTo.GestureRecognizers.Add(_tgrToClick);

			_tgrFromClick = new TapGestureRecognizer();
			_tgrFromClick.Tapped += OpenFromTimePicker;
			LayFrom.GestureRecognizers.Add(_tgrFromClick);

			_tgrWorkType = new TapGestureRecognizer();
			_tgrWorkType.Tapped += OpenWorkTypeSelection;
			LayWorkType.GestureRecognizers.Add(_tgrWorkType);
		}

		private void LoadUILabel()
		{
			// Each caption gets a trailing asterisk, for example the From caption followed by "*".
			LblWorkTypeTitle.Text = AppResource.WorkTypeCaps + "*";
			LblFromDateTitle.Text = AppResource.FromCaps + "*";
			LblToDateTitle.Text = AppResource.ToCaps + "*";
		}

		private void OpenWorkTypeSelection(object sender, EventArgs e)
		{
			// The page only signals the tap; the "WorkTypeClicked" subscriber performs the
			// selection, and the payload here is always true.
			MessagingCenter.Send<AddTaskStepOnePage, bool>(this, "WorkTypeClicked", true);
		}
		private async void OpenToTimePicker(object sender, EventArgs e)
		{
			_toDateTime = LblTo.Text;
			// From is read as well because the chosen To value is checked against it.
			_fromDateTime = LblFrom.Text;
			var tempTime = _toDateTime;
			// The prompt opens at the current To value, or now when the label is empty; a null
			// format provider parses with the current culture.
			var selectedDate = string.IsNullOrEmpty(_toDateTime) ? DateTime.Now : DateTime.ParseExact(_toDateTime, "dd/MM/yyyy hh:mm tt", null);

			var dateResult = await UserDialogs.Instance.DatePromptAsync(GetDatePromptConfig(selectedDate));

			if (dateResult.Ok)
			{
				tempTime = $"{dateResult.SelectedDate:dd/MM/yyyy}";
				var compareFrom = DateTime.ParseExact(_fromDateTime, "dd/MM/yyyy hh:mm tt", null);

				// The date alone is checked first, so a day before the From day is refused before
				// any time is asked for; the same day passes and is checked to the minute below.
				if (dateResult.SelectedDate < compareFrom.Date)
				{
					Common.ShowToast(AppResource.DateRangeValidation2);
					return;
				}

				var timeSpan = string.IsNullOrEmpty(_toDateTime) ? DateTime.Now.TimeOfDay : DateTime.ParseExact(_toDateTime, "dd/MM/yyyy hh:mm tt", null).TimeOfDay;
				var timeResult = await UserDialogs.Instance.TimePromptAsync(GetTimePromptConfig(timeSpan));

				if (timeResult.Ok)
				{
					// The chosen TimeSpan becomes a DateTime only for formatting, so 14:05 gives
					// "02:05 PM" after the date.
					tempTime += " " + $"{new DateTime(timeResult.SelectedTime.Ticks):hh:mm tt}";
					var compareTo = DateTime.ParseExact(tempTime, "dd/MM/yyyy hh:mm tt", null);

					// For example, From "… 10:30 AM" and To picked on that day at 09:00 AM gives a
					// toast, and the early return skips the label update.
					if (compareTo.Ticks < compareFrom.Ticks)
					{
						Common.ShowToast(AppResource.DateRangeValidation2);
						return;
					}
				}
				else
				{
					// Cancelling the time discards the new date and keeps the previous To, or now
					// if there was none.
					tempTime = string.IsNullOrEmpty(_toDateTime) ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : _toDateTime;
				}
			}
			else
			{
				// tempTime still holds the original To text here.
				tempTime = string.IsNullOrEmpty(tempTime) ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : tempTime;
			}

			LblTo.Text = tempTime;
			_toDateTime = tempTime;

			// The message is sent even after a cancel, carrying the kept or defaulted value.
			MessagingCenter.Send<AddTaskStepOnePage, string>(this, "ToTimeClicked", _toDateTime);
		}

		private async void OpenFromTimePicker(object sender, EventArgs e)
		{
			_fromDateTime = LblFrom.Text;
			_toDateTime = LblTo.Text;
			var tempTime = _fromDateTime;

			var selectedDate = string.IsNullOrEmpty(_fromDateTime) ? DateTime.Now : DateTime.ParseExact(_fromDateTime, "dd/MM/yyyy hh:mm tt", null);
			var dateResult = await UserDialogs.Instance.DatePromptAsync(GetDatePromptConfig(selectedDate));

			if (dateResult.Ok)
			{
				tempTime = $"{dateResult.SelectedDate:dd/MM/yyyy}";
				var timeSpan = string.IsNullOrEmpty(_fromDateTime) ? DateTime.Now.TimeOfDay : DateTime.ParseExact(_fromDateTime, "dd/MM/yyyy hh:mm tt", null).TimeOfDay;
				var timeResult = await UserDialogs.Instance.TimePromptAsync(GetTimePromptConfig(timeSpan));

				// Unlike the To picker, From is not checked against To.
				if (timeResult.Ok)
					tempTime += " " + $"{new DateTime(timeResult.SelectedTime.Ticks):hh:mm tt}";
				else
					tempTime = string.IsNullOrEmpty(_fromDateTime) ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : _fromDateTime;
			}
			else
			{
				tempTime = string.IsNullOrEmpty(tempTime) ? DateTime.Now.ToString("dd/MM/yyyy hh:mm tt") : tempTime;
			}

			LblFrom.Text = tempTime;
			_fromDateTime = tempTime;

			MessagingCenter.Send<AddTaskStepOnePage, string>(this, "FromTimeClicked", _fromDateTime);
		}

		private void OpenLanguageDialog(object sender, EventArgs e)
		{
			MessagingCenter.Send<AddTaskStepOnePage, bool>(this, "LanguageClicked", true);
		}

		private DatePromptConfig GetDatePromptConfig(DateTime selectedDate)
		{
			return new DatePromptConfig
			{
				SelectedDate = selectedDate,
				OkText = AppResource.Ok,
				CancelText = AppResource.Cancel
			};
		}

		private TimePromptConfig GetTimePromptConfig(TimeSpan selectedTime)
		{
			return new TimePromptConfig
			{
				SelectedTime = selectedTime,
				OkText = AppResource.Ok,
				CancelText = AppResource.Cancel
			};
		}
		#endregion
	}
}
