/*
 * Holds hardware version numbers together with a version name and a hardware model string.
 */
namespace Shifter.Models;

public class HardwareInfo
{
    public int MinorVersion { get; set; }
    public int MajorVersion { get; set; }
    public int VersionBuild { get; set; }
    public int VersionType { get; set; }
    public string VersionName { get; set; }
    public string hardwareModel { get; set; }
    
    /// <summary>
    /// Compares only the four integer version fields and ignores VersionName and hardwareModel; a
    /// null argument throws.
    /// </summary>
    public bool IsEquals(HardwareInfo versionInfo)
    {
        
        return (MinorVersion == versionInfo.MinorVersion && 
                MajorVersion == versionInfo.MajorVersion && 
                VersionBuild == versionInfo.VersionBuild &&
                VersionType == versionInfo.VersionType);
    }
}
