using System.Globalization;
using Android.Text;
using Java.Lang;

namespace ShifterApp.Platforms.Utils
{
    /// <summary>
    /// Lets an edit through only when the text it leaves is a number between min and max, or still
    /// empty or a lone minus sign.
    /// </summary>
    public class CustomInputFilter : Java.Lang.Object, IInputFilter
    {
        private readonly double min, max;

        public CustomInputFilter(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            string current = dest.ToString();
            string result = current.Substring(0, dstart) + source.ToString().Substring(start, end - start) + current.Substring(dend);
            if (result.Length == 0 || result == "-"
                || (double.TryParse(result, NumberStyles.Float, CultureInfo.CurrentCulture, out double value) && value >= min && value <= max))
            {
                // Null keeps the edit as typed.
                return null;
            }
            return new Java.Lang.String("");
        }
    }
}
