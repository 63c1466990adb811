using ShifterApp.Translation;
using System.Globalization;
using System.Resources;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace Shifter
{
    public partial class App : Microsoft.Maui.Controls.Application
    {
        public static Stack<Page> PageStack = new Stack<Page>();
        public static int ActionBarHeight;
        private const int SPLASH_SCREEN_DELAY = 300;

        public App()
        {
            InitializeComponent();

            var defaultCulture = CultureInfo.CurrentCulture;

            var resourceLoader = new ResourceLoader(new ResourceManager("ShifterApp.Resx.AppResources", typeof(App).Assembly) { IgnoreCase = true }, defaultCulture);

            NavigateToNextPage(isPermissionsGranted: false);

            _ = Network.NetworkListener.Instance.CurrentNetworkState;
        }

        public void NavigateToNextPage(bool isPermissionsGranted)
        {
            var versionString = Util.PreferenceManager.GetString("ApplicationVersion", "0.0");
#if !__DESKTOP__
            if (!isPermissionsGranted && DeviceInfo.Platform == DevicePlatform.Android)
            {
                Current.MainPage = new Views.LaunchPage();

            }
            else
#endif
            if (Util.PreferenceManager.GetBoolean("AcceptedEULA", false))
            {
                Current.MainPage = new Views.LandingPage();
            }
            else
            {
                Current.MainPage = new Views.EULAPage();
            }
        }
    }
}
