/*
 * Shows the terms of use in a web view and, once the user agrees, stores the acceptance flag as a
 * preference before replacing the app's main page with LandingPage.
 */
using Shifter.FormsExtension;
using Shifter.Util;
using TranslateExtension = Shifter.FormsExtension.TranslateExtension;

namespace Shifter.Views;

public partial class EULAPage : ContentPage
{
    public string TermsOfUseURL
    {
        get { return "https://www.fieldsync.example/mobiletos"; }
    }

    public EULAPage()
    {
        InitializeComponent();
        TermsWebView.Source = new Uri(TermsOfUseURL);
        // The indicator is shown when any navigation in the view starts and hidden again when it
        // completes.
        TermsWebView.Navigating += (sender, e) => LoadingIndicator.IsVisible = true;
        TermsWebView.Navigated += (sender, e) => LoadingIndicator.IsVisible = false;
    }

    private void AgreeButton_Clicked(object sender, EventArgs e)
    {
        // Save the fact this user agreed to the terms
        Util.PreferenceManager.SetBoolean("AcceptedEULA", true);

        // Proceed to the landing page
        Application.Current.MainPage = new LandingPage();
    }
}
