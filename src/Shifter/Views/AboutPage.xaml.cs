/*
 * Code-behind for an about page that tells its view model, on each appearance, that the page is on
 * top, and that sends diagnostic logs by email after checking that mail can be sent and after the
 * user confirms.
 */
using ShifterApp.Helpers;
using ShifterApp.Translation;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Shifter.DependencyInterface;
using Shifter.Util;
using Shifter.ViewModels;
using Shifter.FormsExtension;

namespace Shifter.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : TBBasePage
    {
        public AboutPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Appearing is routed through PageBroughtToTop, so the view model's PageAppearing runs
            // every time the page appears.
            PageBroughtToTop();
        }        

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Does nothing when the binding context is not an AboutPageViewModel.
        /// </summary>
        public override void PageBroughtToTop()
        {    
            (BindingContext as AboutPageViewModel)?.PageAppearing();
        }

        public override void PagePoppedFromStack()
        {
        }
        public async void EmailLogClicked(Object sender, EventArgs e)
        {
            // If mail cannot be sent, an error alert is shown and the handler stops before the
            // confirmation prompt.
            if (!ServiceHelper.GetService<IFileLogger>().CanSendMail())
            {
                await AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["error"], ResourceLoader.Instance["email_account_not_configured_error"], ResourceLoader.Instance["Ok"], null);
                return;
            }
            // The diagnostic email is requested only when this alert returns true.
            var result = await AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["alert"], ResourceLoader.Instance["support_message"], ResourceLoader.Instance["Ok"], null);
            if (result)
            {
                ServiceHelper.GetService<IFileLogger>().EmailDiagnosticAsync();
            }
        }

    }
}
