/*
 * Access modes passed to IFileExplorer.OpenFilePicker: OPEN is 0, SAVE is 1.
 */
namespace Shifter.DependencyInterface
{
    public enum FileAccessMode
    {
        OPEN,
        SAVE,
    }
}
