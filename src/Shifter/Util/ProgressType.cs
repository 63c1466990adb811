/*
 * Ways progress can be shown: snackbar, download progress, circular progress or toast.
 */
namespace Shifter.Util
{
    public enum ProgressType
    {
        SNACKBAR,
        DOWNLOAD_PROGRESS,
        CIRCULAR_PROGRESS,
        TOAST
    }
}
