// Stand-in for the Microsoft.Maui.Controls.Compatibility package (not served here): UseMauiCompatibility turns on
// the compatibility layouts (RelativeLayout...) of Microsoft.Maui.Controls, as the package does.
using System.Reflection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class MauiAppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder)
        {
            typeof(Microsoft.Maui.Controls.View).Assembly.GetType("Microsoft.Maui.Controls.Hosting.CompatibilityCheck", true)
                .GetMethod("UseCompatibility", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .Invoke(null, null);
            return builder;
        }
    }
}
