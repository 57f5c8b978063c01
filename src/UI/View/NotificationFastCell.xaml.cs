/*
 * Fills a notification row from a Notification binding context: date, time, plain and formatted
 * message, row background, and an avatar. The avatar is either a coloured circle showing the
 * upper-cased initial letter, coloured by Common.GetCircleColor, or, when PictureUri is set, an
 * image fetched from the web shop image service and converted with ToImageSource. A binding
 * context that is not a Notification leaves the cell's controls as they were.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.Enums;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.Notification;
using System;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class NotificationFastCell : ViewCell
    {
        public NotificationFastCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            // The base call runs first, so the standard ViewCell handling of the new context
            // happens before the controls are set by hand.
            base.OnBindingContextChanged();
            var notificationItem = BindingContext as Notification;
            if (notificationItem != null)
            {
                LblTime.Text = notificationItem.DisplayDate;
                LblNotiTime.Text = notificationItem.DisplayNotiTime;
                LblNotiDesc.Text = notificationItem.DisplayMessage;
                LblNotiDesc1.FormattedText = notificationItem.FormattedDisplayMessage;

                LblTime.Text = notificationItem.DisplayDate;
                LblNotiTime.Text = notificationItem.DisplayNotiTime;
                GridNoti.BackgroundColor = notificationItem.BackgroundColor;
                LblInitial.Text = notificationItem.InitialLetter.ToUpper();
                FrameInitial.BackgroundColor = Color.FromHex(Common.GetCircleColor(notificationItem.InitialLetter.ToUpper()));
                // IpadOrder notifications and all other types follow the same avatar rule: with no
                // PictureUri the initial circle is shown, otherwise the downloaded picture.
                if (notificationItem.Type == (int)EnumNotificationType.IpadOrder)
                {
                    if (string.IsNullOrEmpty(notificationItem.PictureUri))
                    {
                        FrameInitial.IsVisible = true;
                        ImgPerson.IsVisible = false;
                    }
                    else
                    {
                        ImgPerson.IsVisible = true;
                        FrameInitial.IsVisible = false;
                        // The service address comes from the WSDLURL application property, so a
                        // PictureUri of "p.jpg" is requested from that base followed by
                        // "WebShopImageService.svc/p.jpg".
                        var url = $"{Properties.GetApplicationProperty("WSDLURL", true)}" + "WebShopImageService.svc/" + notificationItem.PictureUri;
                        var image = ImageUtils.GetByteFromUri(url);

                        // If the download returns null, the picture stays visible with its
                        // previous source and the initial circle remains hidden.
                        if (image != null)
                        {
                            ImgPerson.Source = image.ToImageSource();
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(notificationItem.PictureUri))
                    {
                        FrameInitial.IsVisible = true;
                        ImgPerson.IsVisible = false;
                    }
                    else
                    {
                        ImgPerson.IsVisible = true;
                        FrameInitial.IsVisible = false;
                        var url = $"{Properties.GetApplicationProperty("WSDLURL", true)}" + "WebShopImageService.svc/" + notificationItem.PictureUri;
                        var image = ImageUtils.GetByteFromUri(url);

                        if (image != null)
                        {
                            ImgPerson.Source = image.ToImageSource();
                        }
                    }
                }
            }
        }
    }
}
