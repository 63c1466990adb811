// Stand-in for the MAUI platform services that Android supplies and plain net10.0 lacks, set through MAUI's hooks:
// device and app info, network, preferences and files in the app's data folder, package files from the app's Raw
// assets, e-mail to an outbox folder, named font sizes, the compatibility layouts.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace Phone;

/// <summary>
/// Always Physical in this stub, whereas MAUI on Android reports Virtual when the app runs on an
/// emulator.
/// </summary>
static class Services
{
    /// <summary>Sets the services for the app (its assembly carries its version) on a phone with these settings.</summary>
    public static void Install(JsonObject settings, string dataFolder, Assembly app, UiThread ui)
    {
        Microsoft.Maui.Dispatching.DispatcherProvider.SetCurrent(ui);
        Hook(typeof(MainThread), "SetCustomImplementation", new Func<bool>(() => ui.IsUiThread), new Action<Action>(ui.Post));
        Hook(typeof(DeviceInfo), "SetCurrent", new PhoneInfo(settings["device"] as JsonObject ?? new JsonObject(), (int?)settings["sdk"] ?? 34));
        Hook(typeof(AppInfo), "SetCurrent", new PackageInfo(app));
        Hook(typeof(Preferences), "SetDefault", new PreferenceStore(Path.Combine(dataFolder, "shared_prefs.json")));
        Hook(typeof(FileSystem), "SetCurrent", new Files(dataFolder));
        Hook(typeof(Connectivity), "SetCurrent", new Network(Enum.Parse<NetworkAccess>((string)settings["network"] ?? "Internet", true)));
        Hook(typeof(Email), "SetDefault", new Outbox(Path.Combine(dataFolder, "outbox")));
        Hook(Type.GetType("Microsoft.Maui.Controls.Hosting.CompatibilityCheck, Microsoft.Maui.Controls"), "UseCompatibility");
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new FontSizes());
    }

    private static void Hook(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);

    /// <summary>The phone as DeviceInfo tells it; its Android version follows from the API level ("sdk").</summary>
    private sealed class PhoneInfo(JsonObject device, int sdk) : IDeviceInfo
    {
        public string Model => (string)device["model"] ?? "Phone";
        public string Manufacturer => (string)device["manufacturer"] ?? "Phone";
        public string Name => (string)device["name"] ?? Model;
        public string VersionString => sdk switch { >= 33 => $"{sdk - 20}", 32 or 31 => "12", >= 29 => $"{sdk - 19}", 28 => "9", 27 => "8.1", 26 => "8.0", 25 => "7.1", 24 => "7.0", _ => "6.0" };
        public Version Version => Version.Parse(VersionString.Contains('.') ? VersionString : VersionString + ".0");
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    /// <summary>The app's package: its version is what the Android build writes into the manifest.</summary>
    private sealed class PackageInfo(Assembly app) : IAppInfo
    {
        private string Meta(string key) => app.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == key)?.Value;
        public string PackageName => Android.App.Application.Context?.PackageName ?? app.GetName().Name;
        public string Name => app.GetName().Name;
        public string VersionString => Meta("ApplicationDisplayVersion") ?? "1.0";
        public Version Version => Version.Parse(VersionString.Contains('.') ? VersionString : VersionString + ".0");
        public string BuildString => Meta("ApplicationVersion") ?? "1";
        /// <summary>
        /// Always Light in this stub, whereas MAUI reports the theme the system currently asks for.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        /// <summary>
        /// Does nothing in this stub; MAUI on Android opens the system settings page for the app.
        /// </summary>
        public void ShowSettingsUI() { }
    }

    /// <summary>Shared preferences, kept in one JSON file: { sharedName: { key: value } }.</summary>
    private sealed class PreferenceStore(string file) : IPreferences
    {
        private readonly JsonObject all = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();

        private JsonObject Shared(string name)
        {
            name ??= "";
            if (all[name] is not JsonObject shared)
                all[name] = shared = new JsonObject();
            return shared;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, all.ToJsonString());
        }

        public bool ContainsKey(string key, string sharedName = null)
        {
            lock (all) return Shared(sharedName).ContainsKey(key);
        }

        public void Remove(string key, string sharedName = null)
        {
            lock (all) { Shared(sharedName).Remove(key); Save(); }
        }

        public void Clear(string sharedName = null)
        {
            lock (all) { all.Remove(sharedName ?? ""); Save(); }
        }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (all)
            {
                if (value == null)
                    Shared(sharedName).Remove(key);
                else
                    Shared(sharedName)[key] = JsonSerializer.SerializeToNode(value);
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (all) return Shared(sharedName)[key] is JsonNode value ? value.Deserialize<T>() : defaultValue;
        }
    }

    private sealed class Files(string dataFolder) : IFileSystem
    {
        private static string Package(string name) => Path.Combine(AppContext.BaseDirectory, "Raw", name);
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName;
        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(dataFolder, "files")).FullName;
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Package(filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Package(filename)));
    }

    /// <summary>The phone's network, as the settings' "network" gives it (a NetworkAccess name; Wi-Fi when there is one).</summary>
    private sealed class Network(NetworkAccess access) : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => access == NetworkAccess.None ? [] : [ConnectionProfile.WiFi];
        public NetworkAccess NetworkAccess => access;
        /// <summary>
        /// Never raised in this stub, because the access is fixed when the stub is built; MAUI
        /// raises it whenever the connection changes.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    /// <summary>Each message composed goes to outbox/mailN/: message.txt (headers, blank line, body) and its attachments.</summary>
    private sealed class Outbox(string folder) : IEmail
    {
        public bool IsComposeSupported => true;

        /// <summary>
        /// Writes the message to a folder instead of opening a mail composer as MAUI on Android
        /// does, and IsComposeSupported is always true here.
        /// </summary>
        public Task ComposeAsync(EmailMessage message)
        {
            lock (this)
            {
                string mail = Path.Combine(folder, "mail" + (Directory.Exists(folder) ? Directory.GetDirectories(folder).Length + 1 : 1));
                Directory.CreateDirectory(mail);
                foreach (var attachment in message.Attachments ?? [])
                    File.Copy(attachment.FullPath, Path.Combine(mail, attachment.FileName), true);
                File.WriteAllText(Path.Combine(mail, "message.txt"),
                    $"To: {string.Join(", ", message.To ?? [])}\nCc: {string.Join(", ", message.Cc ?? [])}\n" +
                    $"Subject: {message.Subject}\nAttachments: {string.Join(", ", (message.Attachments ?? []).Select(a => a.FileName))}\n\n{message.Body}");
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>Android's named text sizes, in sp.</summary>
    private sealed class FontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };
    }
}
