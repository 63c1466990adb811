using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;
using Shifter.Util;
using ShifterApp.Translation;
 
namespace Shifter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleSummaryPage : TBBasePage
    {
        /// <summary>
        /// Tag string that identifies this page, matching the class name.
        /// </summary>
        public static string TAG = "VehicleSummaryPage";
    }
}
