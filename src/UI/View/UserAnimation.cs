/*
 * Popup animation that keeps the base background fade and adds a vertical slide. On appearing, the
 * content starts at the base class's top offset and slides to its resting Y; on disappearing it
 * slides back to that offset. The page is hidden in Preparing and shown only in Appearing after
 * the content has been moved, so it never shows first at its resting spot. _defaultTranslationY
 * links the calls: Preparing and Disappearing record it, Appearing slides to it, and Disposing
 * puts it back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public class UserAnimation : FadeBackgroundAnimation
    {
        double _defaultTranslationY;
        public UserAnimation()
        {
            // Both slides take 300 ms, easing out when entering and in when leaving.
            DurationIn = DurationOut = 300;
            EasingIn = Easing.CubicOut;
            EasingOut = Easing.CubicIn;
        }

        public override void Preparing(Xamarin.Forms.View content, PopupPage page)
        {
            base.Preparing(content, page);

            // Hidden until Appearing has moved the content to its start offset.
            page.IsVisible = false;

            if (content == null)
                return;

            _defaultTranslationY = content.TranslationY;
        }

        public override void Disposing(Xamarin.Forms.View content, PopupPage page)
        {
            base.Disposing(content, page);
     
            page.IsVisible = true;
          

            if (content == null)
                return;

            content.TranslationY = _defaultTranslationY;
        }
        
        public override async Task Appearing(Xamarin.Forms.View content, PopupPage page)
        {
            List<Task> taskList = new List<Task>();

            taskList.Add(base.Appearing(content, page));
            
            if (content != null)
            {
                var topOffset = GetTopOffset(content, page);
                content.TranslationY = topOffset;
                taskList.Add(content.TranslateTo(content.TranslationX, _defaultTranslationY, DurationIn, EasingIn));
            }

            page.IsVisible = true;

            // Finishes only when both the fade and the slide are done.
            await Task.WhenAll(taskList);
        }

        public override async Task Disappearing(Xamarin.Forms.View content, PopupPage page)
        {
            List<Task> taskList = new List<Task>();

            taskList.Add(base.Disappearing(content, page));

            if (content != null)
            {
                // Records the current Y so that Disposing can put the content back after it has
                // slid away.
                _defaultTranslationY = content.TranslationY;
                var topOffset = GetTopOffset(content, page);
                taskList.Add(content.TranslateTo(content.TranslationX, topOffset, DurationOut, EasingOut));
            }

            await Task.WhenAll(taskList);
        }

    }
}
