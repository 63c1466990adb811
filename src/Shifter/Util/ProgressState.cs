/*
 * Progress phases: STARTED, then INPORGRESS, then a FAILURE or SUCCESS outcome, then DONE.
 */
namespace Shifter.Util
{
    public enum ProgressState
    {
        STARTED,
        INPORGRESS,
        FAILURE,
        SUCCESS,
        DONE
    }
}
