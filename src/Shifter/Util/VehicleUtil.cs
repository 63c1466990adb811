using System.Globalization;
using Shifter.Database.Model;

namespace Shifter.Util
{
    /// <summary>
    /// Reads vehicle values from VDB text, which holds one "key:value" entry per line (or per
    /// ';'-separated entry, as an autopilot profile stores it), and tells which point of a vehicle
    /// the antenna offset is measured from.
    /// </summary>
    public static class VehicleUtil
    {
        private static readonly char[] EntrySeparators = { '\n', '\r', ';' };

        public static bool HasVdbValue(string key, string data)
        {
            return GetVdbValueAsString(key, data, null) != null;
        }

        /// <summary>
        /// The value is returned as written, quotes included; a missing key gives defaultValue.
        /// </summary>
        public static string GetVdbValueAsString(string key, string data, string defaultValue)
        {
            foreach (string entry in (data ?? "").Split(EntrySeparators, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = entry.IndexOf(':');
                if (separator > 0 && entry.Substring(0, separator).Trim().Equals(key))
                {
                    return entry.Substring(separator + 1).Trim();
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Numbers are written with '.' whatever the phone's culture; an unreadable one gives
        /// defaultValue.
        /// </summary>
        public static float GetVdbValueAsFloat(string key, string data, float defaultValue)
        {
            return float.TryParse(GetVdbValueAsString(key, data, null), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
        }

        /// <summary>
        /// The fixed axle of the vehicle: the rear axle of front-steered vehicles, the front axle of
        /// rear-steered and articulated ones, and the centre of rotation of tracked ones.
        /// </summary>
        public static AntennaReferencePoint GetAntennaReferencePoint(VehicleType? type, int subTypeId)
        {
            switch (type)
            {
                case VehicleType.TRACTOR_4WD:
                case VehicleType.COMBINE:
                case VehicleType.SWATHER_WINDROWER:
                    return AntennaReferencePoint.FRONT_AXLE;
                case VehicleType.HARVESTER:
                    return subTypeId == (int)VehicleSubType.SUGAR_CANE_HARVESTER ? AntennaReferencePoint.CENTER_OF_ROTATION : AntennaReferencePoint.FRONT_AXLE;
                case VehicleType.TRACTOR_TRACKED:
                case VehicleType.DRAINAGE_MACHINE:
                    return AntennaReferencePoint.CENTER_OF_ROTATION;
                default:
                    return AntennaReferencePoint.REAR_AXLE;
            }
        }
    }
}
