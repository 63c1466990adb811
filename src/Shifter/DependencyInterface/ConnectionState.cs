/*
 * Connection lifecycle states; CONNECTION_STATE_NONE is 0 and so the default value.
 */
namespace Shifter.DependencyInterface
{
    public enum ConnectionState
    {
        CONNECTION_STATE_NONE,
        CONNECTION_STATE_CONNECTING,
        CONNECTION_STATE_CONNECTED
    }
}
