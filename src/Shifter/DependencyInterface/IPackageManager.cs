/*
 * Checks whether an app package is installed and launches it by package and activity name.
 */
namespace Shifter.DependencyInterface
{
    public interface IPackageManager
    {
        bool IsPackageInstalled(string packageName);
        void OpenApplication(string packageName, string activityName);
    }
}
