// Stand-in for ZXing.Net.Mobile and ZXing.Net.Mobile.Forms: there is no camera, so the scanner view on screen
// (ZXingScannerView.Current) reports a code when the device calls RaiseScanResult with it. ZXing.Result comes
// from the ZXing.Net package. Only the members the app uses.
using System;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Mobile
{
    public static class MobileBarcodeScanner
    {
        /// <summary>
        /// Nothing to set up: there is no camera to open.
        /// </summary>
        public static void Initialize(object application)
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        /// <summary>
        /// No camera permission request is ever pending, so there is nothing to complete.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingScannerView : View
    {
        /// <summary>
        /// The scanner view that is in a layout, or null.
        /// </summary>
        public static ZXingScannerView Current { get; private set; }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }
        public bool IsAnalyzing { get; set; }
        public bool IsTorchOn { get; set; }

        /// <summary>
        /// The camera sees a code: raises OnScanResult when the view is scanning and analysing.
        /// Returns whether the result was delivered.
        /// </summary>
        public bool RaiseScanResult(Result result)
        {
            if (!IsScanning || !IsAnalyzing)
                return false;
            OnScanResult?.Invoke(result);
            return true;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent != null)
                Current = this;
            else if (Current == this)
                Current = null;
        }
    }

    public class ZXingDefaultOverlay : Grid
    {
        readonly Label _topText = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Start };
        readonly Label _bottomText = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.End };

        public ZXingDefaultOverlay()
        {
            Children.Add(_topText);
            Children.Add(_bottomText);
        }

        public string TopText
        {
            get => _topText.Text;
            set => _topText.Text = value;
        }

        public string BottomText
        {
            get => _bottomText.Text;
            set => _bottomText.Text = value;
        }

        /// <summary>
        /// There is no torch, so no flash button is shown either way.
        /// </summary>
        public bool ShowFlashButton { get; set; }
    }
}
