/*
 * Lists connection features; NONE is 0, the enum's default value.
 */
namespace Shifter.DependencyInterface
{
    public enum ConnectionFeature
    {
        NONE,
        FLASH_LOADER,
        AG_REMOTE,
        AUTO_PILOT
    }
}
