/*
 * Reads a QR code from an image file path and returns its content as a string.
 */
namespace Shifter.DependencyInterface
{
    public interface IQRImageReader
    {
        string ReadQRImage(string filepath);
    }
}
