// Stand-in for Rg.Plugins.Popup's animations: the settings the app's XAML and its UserAnimation use. The
// stand-in's PopupNavigation shows popups as plain modal pages and does not run them.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);
        void Disposing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }

    public enum MoveAnimationOptions
    {
        Center
    }

    public class ScaleAnimation : Base.FadeBackgroundAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
    }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    /// <summary>
    /// Shows the page's background colour only while the popup is on screen.
    /// </summary>
    public abstract class FadeBackgroundAnimation : IPopupAnimation
    {
        Color _backgroundColor;

        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public bool HasBackgroundAnimation { get; set; } = true;

        public virtual void Preparing(View content, PopupPage page)
        {
            if (!HasBackgroundAnimation)
                return;
            _backgroundColor = page.BackgroundColor;
            page.BackgroundColor = Color.Transparent;
        }

        public virtual void Disposing(View content, PopupPage page)
        {
            if (HasBackgroundAnimation)
                page.BackgroundColor = _backgroundColor;
        }

        public virtual Task Appearing(View content, PopupPage page)
        {
            if (HasBackgroundAnimation)
                page.BackgroundColor = _backgroundColor;
            return Task.CompletedTask;
        }

        public virtual Task Disappearing(View content, PopupPage page)
        {
            if (HasBackgroundAnimation)
                page.BackgroundColor = Color.Transparent;
            return Task.CompletedTask;
        }

        /// <summary>
        /// The offset that puts the content just above the page's top edge.
        /// </summary>
        protected virtual int GetTopOffset(View content, Page page)
        {
            return (int)(content.Height + page.Height) / 2;
        }
    }
}
