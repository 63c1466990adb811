/*
 * Device search phases, from start through found devices to completion or cancellation.
 */
namespace Shifter.DependencyInterface
{    
    public enum SearchState
    {        
        SEARCH_STATE_STARTED,        
        SEARCH_STATE_DEVICE_FOUND,
        SEARCH_STATE_COMPLETED,
        SEARCH_STATE_CANCELED,
    }
}
