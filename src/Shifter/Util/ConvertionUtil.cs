using System.Globalization;
using Shifter.Database.Model;

namespace Shifter.Util
{
    /// <summary>
    /// Conversions between stored vehicle data and what the app shows or sends.
    /// </summary>
    public static class ConvertionUtil
    {
        /// <summary>
        /// The stored text of a vehicle type, the Constants.VehicleType_&lt;member&gt; name.
        /// </summary>
        public static string ConvertEnumToString(VehicleType type)
        {
            return typeof(Constants).GetField(nameof(VehicleType) + "_" + type)?.GetValue(null) as string;
        }

        /// <summary>
        /// Reads a typed number whichever decimal mark it uses; text that is no number gives 0.
        /// </summary>
        public static double ConvertStringToDouble(string value)
        {
            double.TryParse(value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double result);
            return result;
        }

        /// <summary>
        /// An autopilot profile keeps its VDB entries in one column, separated by ';'. The VDB file
        /// has one entry a line and ends with the "endc" line.
        /// </summary>
        public static string ConvertVdbFromColumnDataToVdbFileFormat(string data)
        {
            var lines = (data ?? "").Split(new[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
            if (!lines.Contains("endc"))
                lines.Add("endc");
            return string.Join("\n", lines);
        }
    }
}
