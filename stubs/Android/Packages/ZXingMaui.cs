// Stand-in for the ZXing.Net.Maui package (not served here): the camera barcode reader view. While it is on screen
// (has a handler), detecting and the CAMERA permission is granted, it reads the image the phone's camera sees
// (settings "camera", a PNG file) twice a second and reports the barcodes ZXing.Net finds in it.
using System;
using System.Linq;
using System.Threading;
using Android.Graphics;
using Android.Runtime;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Hosting;

namespace ZXing.Net.Maui
{
    public enum CameraLocation
    {
        Rear,
        Front,
    }

    public record BarcodeReaderOptions
    {
        public bool AutoRotate { get; init; }
        public bool TryHarder { get; init; }
        public bool TryInverted { get; init; }
        public bool Multiple { get; init; }
    }

    /// <summary>
    /// Only the decoded text is carried, whereas the package's result also holds the barcode
    /// format, raw bytes and points.
    /// </summary>
    public record BarcodeResult(string Value);

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results)
        {
            Results = results;
        }

        public BarcodeResult[] Results { get; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Registers the barcode reader; the phone's own handler goes on the view.</summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }

    public class CameraBarcodeReaderView : View
    {
        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView), new BarcodeReaderOptions());
        public static readonly BindableProperty IsDetectingProperty =
            BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);
        public static readonly BindableProperty IsTorchOnProperty =
            BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(CameraBarcodeReaderView), false);
        public static readonly BindableProperty CameraLocationProperty =
            BindableProperty.Create(nameof(CameraLocation), typeof(CameraLocation), typeof(CameraBarcodeReaderView), CameraLocation.Rear);

        private Timer camera;

        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        public BarcodeReaderOptions Options { get => (BarcodeReaderOptions)GetValue(OptionsProperty); set => SetValue(OptionsProperty, value); }
        public bool IsDetecting { get => (bool)GetValue(IsDetectingProperty); set => SetValue(IsDetectingProperty, value); }
        /// <summary>
        /// IsTorchOn and CameraLocation are only stored here and DetectFrame never reads them,
        /// whereas the package's view drives the torch and picks the lens with them.
        /// </summary>
        public bool IsTorchOn { get => (bool)GetValue(IsTorchOnProperty); set => SetValue(IsTorchOnProperty, value); }
        public CameraLocation CameraLocation { get => (CameraLocation)GetValue(CameraLocationProperty); set => SetValue(CameraLocationProperty, value); }

        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();
            camera?.Dispose();
            camera = Handler == null ? null : new Timer(_ => DetectFrame(), null, 500, 500);
        }

        /// <summary>One camera frame: the barcodes in the image the camera sees, if any.</summary>
        private void DetectFrame()
        {
            var path = (string)PhoneHost.Settings["camera"];
            if (!IsDetecting || path == null || !PhoneHost.GrantedPermissions.Contains(Android.Manifest.Permission.Camera))
                return;
            var bitmap = BitmapFactory.DecodeFile(path);
            if (bitmap == null)
                return;
            var pixels = new int[bitmap.Width * bitmap.Height];
            bitmap.GetPixels(pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
            var bytes = new byte[pixels.Length * 4];
            Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
            var source = new ZXing.RGBLuminanceSource(bytes, bitmap.Width, bitmap.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGRA32);

            var options = Options ?? new BarcodeReaderOptions();
            var reader = new ZXing.BarcodeReaderGeneric { AutoRotate = options.AutoRotate };
            reader.Options.TryHarder = options.TryHarder;
            reader.Options.TryInverted = options.TryInverted;
            var results = options.Multiple ? reader.DecodeMultiple(source) : reader.Decode(source) is ZXing.Result one ? new[] { one } : null;
            if (results != null && results.Length > 0 && IsDetecting)
                BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(results.Select(r => new BarcodeResult(r.Text)).ToArray()));
        }
    }
}
