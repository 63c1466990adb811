using Android.Graphics;
using Shifter.DependencyInterface;
using ZXing;
using ZXing.Common;

namespace ShifterApp.Platforms.Utils
{
    /// <summary>
    /// Reads the QR code in a picked picture.
    /// </summary>
    public class QRImageReaderImpl : IQRImageReader
    {
        /// <summary>
        /// Gives null when the picture can't be read or holds no QR code.
        /// </summary>
        public string ReadQRImage(string filepath)
        {
            try
            {
                using var stream = Platform.AppContext.ContentResolver.OpenInputStream(global::Android.Net.Uri.Parse(filepath));
                using Bitmap bitmap = BitmapFactory.DecodeStream(stream);
                int[] pixels = new int[bitmap.Width * bitmap.Height];
                bitmap.GetPixels(pixels, 0, bitmap.Width, 0, 0, bitmap.Width, bitmap.Height);
                // Each ARGB pixel lies in memory as B, G, R, A.
                byte[] bytes = new byte[pixels.Length * 4];
                Buffer.BlockCopy(pixels, 0, bytes, 0, bytes.Length);
                var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { TryHarder = true, PossibleFormats = new[] { BarcodeFormat.QR_CODE } } };
                return reader.Decode(new RGBLuminanceSource(bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32))?.Text;
            }
            catch (Exception e)
            {
                FileLoggerImp.Instance.LogAndFlush(e);
                return null;
            }
        }
    }
}
