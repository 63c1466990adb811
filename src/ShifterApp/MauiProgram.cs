using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Work;
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Shifter;
using Shifter.Controls;
using Shifter.Database;
using Shifter.Database.Model;
using Shifter.DependencyInterface;
using Shifter.Util;
using ShifterApp.Platforms.Connection;
using ShifterApp.Platforms.Database;
using ShifterApp.Platforms.Android.FilePicker;
using ShifterApp.Platforms.Android.UART;
using ShifterApp.Utils;
using ShifterApp.Platforms.Utils;
using ZXing.Net.Maui.Controls;


namespace ShifterApp
{

    /// <summary>
    /// Builds the MAUI app for Android: fonts, toolkit, compatibility layer, barcode reader, the
    /// custom entry handler and platform services.
    /// </summary>
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts =>
            {
                // The second argument of each AddFont is the alias that XAML uses as FontFamily,
                // so renaming one breaks every control that refers to it.
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                //// for header icons
                fonts.AddFont("tabs-header-icons.ttf", "tabs-header-icons");
                fonts.AddFont("Brimeto_LCD_Matrix_2023.ttf", "Brimeto LCD Matrix 2023");
            })
            .UseMauiCommunityToolkit()
            .UseMauiCompatibility()
            .UseBarcodeReader().
            ConfigureMauiHandlers(static handlers =>
            {
                // Without this mapping TBPlusEntry has no platform handler and cannot be rendered.
                handlers.AddHandler<TBPlusEntry, TBPlusEntryHandler>();
            });

            // Entry controls menu tint color
            Microsoft.Maui.Handlers.EntryHandler.Mapper.AppendToMapping("Entry", (handler, view) =>
            {
                // The mapping runs for every Entry; the null check skips a handler that has no
                // native view yet.
                if (handler.PlatformView != null)
                {
                    ((global::Android.Views.View)handler.PlatformView).BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Gray);
                }
            });

            // Services must be registered before Build, because the container is fixed once the
            // app is built.
            RegisterDependencyServices(builder);
            OpenEquipmentDatabase();
            return builder.Build();
        }

        /// <summary>
        /// Opens the equipment database the vehicle pages read, and has it filled in the background
        /// until one filling has finished.
        /// </summary>
        private static void OpenEquipmentDatabase()
        {
            var database = new EquipmentDatabaseImpl(DatabaseInitializationWorker.DatabasePath);
            // The instance must be set first: opening the connection upgrades through it.
            EquipmentDatabase.SetInstance(database);
            database.CreateConnection();
            if (!PreferenceManager.GetString(Constants.DatabaseInitWorkerCalled, "NotStarted").Equals("Finished"))
            {
                // Posted, so the worker starts once the App exists: it reads the App's translations.
                new Handler(Looper.MainLooper).Post(() =>
                    WorkManager.GetInstance(global::Android.App.Application.Context).Enqueue(OneTimeWorkRequest.Builder.From<DatabaseInitializationWorker>().Build()));
            }
        }

        // Dependency services are registered here to achieve abstraction of functionality of android.
        private static void RegisterDependencyServices(MauiAppBuilder builder)
        {
            // Register dependency services when being requested for injection
            builder.Services.AddSingleton<ICommonUtil, CommonUtil>();
            // Singletons share one instance for the app's lifetime; the transient services below
            // get a new instance on every resolve.
            builder.Services.AddSingleton<IFileLogger, FileLoggerImpl>();
            builder.Services.AddTransient<IBluetoothManager, BluetoothManagerImpl>();
            builder.Services.AddSingleton<IConnection, ConnectionImpl>();
            builder.Services.AddTransient<ICommunication, CommonInterface>();
            builder.Services.AddTransient<IFileExplorer>(services => FilePickerHelper.GetInstance());
            builder.Services.AddTransient<IQRImageReader, QRImageReaderImpl>();
            builder.Services.AddTransient<IAlertHelper, AlertHelperImpl>();
            builder.Services.AddTransient<IFirmwareProgress, NotificationService>();
            builder.Services.AddTransient<IUARTManager>(services => UARTInterface.GetInstance());
            // Pages read these two through DependencyService, which does not see builder.Services.
            DependencyService.Register<IAlertHelper, AlertHelperImpl>();
            DependencyService.Register<IBeaconHelper, BeaconHelperImpl>();
        }
    }
}
