/*
 * Describes a picked file by name, URI and size. Every constructor argument is optional, so a new
 * instance may have a null name and URI and a size of zero.
 */
namespace Shifter.Models
{
    public class PickedItemDetails
    {
        public string FileName
        {
            set; get;
        }

        public string FileUri
        {
            set; get;
        }

        public double FileSize
        {
            set; get;
        }
        public PickedItemDetails(string fileUri = null, double fileSize = 0, string fileName = null){

            FileUri = fileUri;
            FileSize = fileSize;
            FileName = fileName;
        }
    }
}
