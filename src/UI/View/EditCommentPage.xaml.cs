/*
 * Edits one comment, either from a task attachment or from a booking comment, and the constructor
 * used decides which. Each constructor passes the item to a static setter on EditCommentViewModel
 * before InitializeComponent, then casts BindingContext to that view model. It fills in the
 * author's name and the trimmed comment, and hides the update button that belongs to the other
 * kind of comment. While the page exists it listens for "UpdateComment" messages and closes itself
 * on any of them. The author's photo is downloaded off the UI thread, and a coloured initial is
 * shown when no photo arrives.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;
using BELLERA.BRIRITRO.TaskFlow.Core.CustomRenderer;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.BookingComment;
using BELLERA.BRIRITRO.TaskFlow.DataAccess.Model.TaskComment;
using BELLERA.BRIRITRO.TaskFlow.UI.ViewModel;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BELLERA.BRIRITRO.TaskFlow.UI.View
{
    public partial class EditCommentPage : ContentPage
    {
        private readonly EditCommentViewModel _oModel;
        private readonly TapGestureRecognizer _tgr = new TapGestureRecognizer();
        private IAnalyticsService _analytics;

        public EditCommentPage(EmployeeTaskAttachment attachment)
        {
            EditCommentViewModel.SetAttachmentID(attachment);
            // The subscription is made in the constructor and removed in OnDisappearing, so it
            // does not come back if the page appears again.
            MessagingCenter.Subscribe<EditCommentViewModel, bool>(this, "UpdateComment", UpdateComment);
            InitializeComponent();
            // The cast throws if the XAML BindingContext is not an EditCommentViewModel.
            _oModel = (EditCommentViewModel)BindingContext;
            _analytics = DependencyService.Get<IAnalyticsService>();
            employeeName.Text = string.IsNullOrWhiteSpace(attachment.FullName) ? AppResource.UnknownUser : attachment.FullName;
            // The initial is taken from the displayed name, so an empty or blank FullName yields
            // the first letter of the UnknownUser text.
            SetEmployeeImage(attachment.EmployeeId, employeeName.Text.Trim().Substring(0, 1).ToUpper());
            _oModel.CommentText = attachment.Comment.Trim();
            // An attachment comment keeps buttonUpdate, and the booking constructor below hides
            // buttonUpdate and keeps buttonUpdateBooking.
            buttonUpdateBooking.IsVisible = false;
        }

        public EditCommentPage(BookingCommentDetail comment)
        {
            EditCommentViewModel.SetComment(comment);
            MessagingCenter.Subscribe<EditCommentViewModel, bool>(this, "UpdateComment", UpdateComment);
            InitializeComponent();
            _oModel = (EditCommentViewModel)BindingContext;
            employeeName.Text = string.IsNullOrWhiteSpace(comment.FullName) ? AppResource.UnknownUser : comment.FullName;
            SetEmployeeImage(comment.EmployeeId, employeeName.Text.Trim().Substring(0, 1).ToUpper());
            _oModel.CommentText = comment.Comment.Trim();
            buttonUpdate.IsVisible = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(Core.TracingEvent.SCREEN_CLOSE, string.Empty);
            // After this, later UpdateComment messages no longer pop navigation on this page's
            // behalf.
            MessagingCenter.Unsubscribe<EditCommentViewModel, bool>(this, "UpdateComment");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (App.EventLogManager.IsStartTracingEvents)
                App.EventLogManager.AddLog(Core.TracingEvent.SCREEN_OPEN, "EditCommentPage");
            // Gives the comment entry focus every time the page appears, not only the first time.
            entryComment.Focus();
        }

        private void UpdateComment(EditCommentViewModel obj, bool isSuccess)
        {
            // The page pops whether isSuccess is true or false.
            Navigation.PopAsync();
        }

        private async void SetEmployeeImage(string empId, string intialChar)
        {
            // The URI joins the WSDLURL property, the image service path, the WEBSHOPID property
            // and the employee id with slashes, and it is built even when empId is empty.
            String uri = Convert.ToString(Properties.GetApplicationProperty("WSDLURL", true)) + "WebShopImageService.svc/Employee/" + Convert.ToString(Properties.GetApplicationProperty("WEBSHOPID", true)) + "/" + empId;
            byte[] byPersonImage = new byte[0];
            // A null or empty id skips the request, so the array stays empty.
            if (!string.IsNullOrEmpty(empId))
            {
                byPersonImage = await System.Threading.Tasks.Task.Run(() => GetByteFromUri(uri));
            }
            // An empty array, from a missing id or a failed download, shows the initial.
            if (byPersonImage.Length > 0)
            {
                LblInitial.IsVisible = false;
                ImgPerson.IsVisible = true;
                ImgPerson.Source = byPersonImage.ToImageSource();
            }
            else
            {
                LblInitial.IsVisible = true;
                ImgPerson.IsVisible = false;
                LblInitial.Text = intialChar;
                // Common.GetCircleColor picks the circle colour from the initial letter.
                LblInitial.CurvedBackgroundColor = Color.FromHex(Common.GetCircleColor(intialChar));
            }
        }

        /// <summary>
        /// Synchronous download, run off the UI thread by SetEmployeeImage; any failure, including
        /// a bad URI, returns an empty array, which selects the initial instead of a photo.
        /// </summary>
        private byte[] GetByteFromUri(string uri)
        {
            byte[] buffer = new byte[0];
            try
            {
                var webClient = new WebClient();
                buffer = webClient.DownloadData(new Uri(uri));
            }
            catch (Exception)
            {
                // A failure resets the buffer, so a partial result never reaches the caller.
                buffer = new byte[0];
            }
            return buffer;
        }
    }
}
