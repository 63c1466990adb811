// Stand-in for the CommunityToolkit.Maui package (not served here): the app only turns it on.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>Turns the toolkit on; the app uses none of its views or services.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
