/*
 * Holds three-character label strings, grouped by their constant names into vehicle, antenna and
 * IMU settings. A label of three characters passed as the tap to APConfigPacket puts any value at
 * AP_CONFIG_DATA_OFFSET + 3.
 */
namespace Shifter.Tsip
{
    internal class AutopilotTAPs
    {
        public const string TAP_LABEL_VEH_TYPE_BASELINE = "vbl";
        public const string TAP_LABEL_TRACK_WIDTH = "trw";
        public const string TAP_LABEL_ANT_LEV_X = "alx";
        public const string TAP_LABEL_ANT_LEV_Y = "aly";
        public const string TAP_LABEL_ANT_LEV_Z = "alz";
        public const string TAP_LABEL_VEH_TYPE_WIDTH = "vwi";
        public const string TAP_LABEL_IMU_ANG_ROLL = "iar";
        public const string TAP_LABEL_IMU_ANG_PITCH = "iap";
        public const string TAP_LABEL_IMU_ANG_YAW = "iay";
        public const string TAP_LABEL_VEH_TYPE_MODEL_STRING = "vms";
    }
}
