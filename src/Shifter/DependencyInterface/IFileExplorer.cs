/*
 * Defines FileType and a file picker contract: pick asynchronously by type and mode, look up a
 * picked file by URI, and open a stream on it.
 */
using System.IO;
using System.Threading.Tasks;
using Shifter.Models;

namespace Shifter.DependencyInterface
{
    public enum FileType
    {
        FILE_TYPE_IMAGE,
        FILE_TYPE_AP_CONFIG,
        FILE_TYPE_LICENSE,
        FILE_TYPE_VDB,
        FILE_TYPE_RAUCBTAR,
        FILE_TYPE_QR_IMAGE
    }

    public interface IFileExplorer
    {
        Task<PickedItemDetails> OpenFilePicker(FileType fileType, FileAccessMode mode, string fileName);

        PickedItemDetails GetPickedFileInfo(string fileUri);

        /// <summary>
        /// The mode argument defaults to "r" when omitted.
        /// </summary>
        Stream GetStream(string uri, string mode = "r");
    };
}
