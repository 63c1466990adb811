/*
 * Permission outcomes; STATE_PERMISSION_GRANTED is 0, the enum's default value.
 */
namespace Shifter.DependencyInterface
{
    public enum PermissionState
    {        
        STATE_PERMISSION_GRANTED,        
        STATE_PERMISSION_DENIED,
    }
}
