/*
 * Code-behind for a content page whose constructor only loads its XAML-compiled layout.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Shifter.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LandingPageDetail : ContentPage
{
    public LandingPageDetail()
    {
        // Creates the XAML-declared controls, so named elements exist only after this call.
        InitializeComponent();
    }
}
