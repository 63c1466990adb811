// Stand-in for an Android phone running the app: Phone gives it a process of its own, Os plays Android for it.
// Os does what Android and MAUI's Android layer do for the app: the application and activities with their lifecycle,
// the intents they start and their results, the system screens (Bluetooth enable, file chooser, settings), the screen.
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Text.Json.Nodes;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Microsoft.Maui;
using Window = Microsoft.Maui.Controls.Window;

namespace Phone;

/// <summary>
/// The phone, for people (Main: one command a line on standard input) and for tests in the same process: each Phone
/// runs the app in a load context of its own, as a new process on Android, so phones don't share the app's statics.
/// </summary>
public sealed class Phone : IDisposable
{
    private readonly object os;

    /// <param name="settingsPath">the phone's settings (see phone.json)</param>
    /// <param name="dataFolder">the app's data folder: preferences, files, the e-mail outbox; kept across starts</param>
    public Phone(string settingsPath, string dataFolder)
    {
        var process = new Process(Path.GetDirectoryName(typeof(Phone).Assembly.Location));
        var type = process.LoadFromAssemblyPath(typeof(Phone).Assembly.Location).GetType(typeof(Os).FullName);
        os = Activator.CreateInstance(type, [Path.GetFullPath(settingsPath), Path.GetFullPath(dataFolder)]);
    }

    /// <summary>Starts the app as the launcher does and returns the screen once it has settled.</summary>
    public string Start() => Call<string>(nameof(Os.Start));

    /// <summary>Runs one command (show, tap, type, pick, toggle, menu, back, answer, clip, nfc, wait, quit) and returns the screen.</summary>
    public string Send(string command) => Call<string>(nameof(Os.Send), command);

    /// <summary>The screen as it is now.</summary>
    public string Screen => Call<string>(nameof(Os.Show));

    /// <summary>True once the app has no activity left (or quit was sent).</summary>
    public bool Closed => Call<bool>("get_" + nameof(Os.Closed));

    public void Dispose() => Call<object>(nameof(Os.Dispose));

    private T Call<T>(string method, params object[] args)
    {
        try { return (T)os.GetType().GetMethod(method).Invoke(os, args); }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException); throw; }
    }

    public static void Main(string[] args)
    {
        using var phone = new Phone(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "phone.json"),
            args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "shifter-phone"));
        Console.Write(phone.Start());
        string line;
        while (!phone.Closed && (line = Console.ReadLine()) != null)
            Console.Write(phone.Send(line));
    }

    /// <summary>Loads the app and its libraries afresh from the phone's folder; the framework is shared.</summary>
    private sealed class Process(string folder) : AssemblyLoadContext("phone " + Guid.NewGuid())
    {
        protected override Assembly Load(AssemblyName name)
        {
            string file = Path.Combine(folder, name.Name + ".dll");
            return File.Exists(file) ? LoadFromAssemblyPath(file) : null;
        }
    }
}

/// <summary>The phone's operating system, inside the app's process.</summary>
internal sealed partial class Os(string settingsPath, string dataFolder) : IDisposable
{
    private readonly UiThread ui = new();
    private readonly List<string> events = [];
    private readonly List<Activity> activities = [];
    private readonly Dictionary<Activity, Window> windows = [];
    private readonly string permissionsFile = Path.Combine(dataFolder, "permissions.txt");
    private Screen screen;
    private Assembly app;
    private bool quit;

    public bool Closed => quit || ui.Invoke(() => activities.Count == 0);

    public string Start()
    {
        var settings = JsonNode.Parse(File.ReadAllText(settingsPath), null, new() { CommentHandling = System.Text.Json.JsonCommentHandling.Skip }).AsObject();
        Directory.CreateDirectory(dataFolder);
        PhoneHost.Settings = settings;
        PhoneHost.DataDirectory = dataFolder;
        PhoneHost.PostToUiThread = ui.Post;
        PhoneHost.ShowToast = text => Event("toast: " + text);
        PhoneHost.StartActivity = StartActivity;
        PhoneHost.FinishActivity = activity => ui.Post(() => Finish(activity));
        if (File.Exists(permissionsFile))
            PhoneHost.GrantedPermissions.UnionWith(File.ReadAllLines(permissionsFile));
        PhoneHost.Changed = () => { lock (PhoneHost.GrantedPermissions) File.WriteAllLines(permissionsFile, PhoneHost.GrantedPermissions); };
        ui.Crashed = e => Event("crash: " + e);
        app = Assembly.Load((string)settings["app"] ?? "ShifterApp");
        Services.Install(settings, dataFolder, app, ui);
        ui.Invoke(() =>
        {
            System.Globalization.CultureInfo.CurrentCulture = new((string)settings["locale"] ?? "en-US");
            Looper.PrepareMainLooper();
            var type = app.GetTypes().Single(t => t.IsDefined(typeof(ApplicationAttribute)));
            var application = (Android.App.Application)Activator.CreateInstance(type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            screen = new Screen(IPlatformApplication.Current.Services);
            var launcher = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Launch(new Intent(application, launcher));
        });
        // The launcher may hand over to the next activity from a thread of its own: wait for a page or what is open.
        for (long end = Environment.TickCount64 + 10000; Environment.TickCount64 < end && ui.Invoke(() => windows.Count == 0 && PhoneHost.Open.Count == 0);)
            Thread.Sleep(50);
        return Show();
    }

    public string Send(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string command = words.FirstOrDefault() ?? "show", rest = words.ElementAtOrDefault(1) ?? "";
        string error = null;
        try
        {
            switch (command)
            {
                case "show": break;
                case "quit": quit = true; return "";
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture))); break;
                case "clip":
                    ui.Invoke(() => ((ClipboardManager)Android.App.Application.Context.GetSystemService(Context.ClipboardService)).PrimaryClip = ClipData.NewPlainText("text", rest));
                    break;
                case "answer": ui.Invoke(() => Answer(rest)); break;
                case "nfc":
                    if (!PhoneHost.HoldNfcTag())
                        throw new Refused("nothing reads NFC tags now (NFC off, or no reader in front)");
                    break;
                case "back": ui.Invoke(Back); break;
                default: ui.Invoke(() => OnPage(command, rest)); break;
            }
        }
        catch (Exception e) when (e is Refused or FormatException)
        {
            error = "? " + e.Message;
        }
        catch (Exception e)
        {
            Event("crash: " + e);
        }
        return (error == null ? "" : error + "\n") + Show();
    }

    /// <summary>Lets the app settle, then prints what happened since the last screen and the screen.</summary>
    public string Show()
    {
        int attached;
        do
        {
            ui.Settle(300, 5000);
            attached = ui.Invoke(() => windows.Values.Sum(w => screen.Attach(w) + w.Navigation.ModalStack.Sum(screen.Attach)));
        } while (attached > 0);
        return ui.Invoke(() =>
        {
            var text = new StringBuilder();
            lock (events)
            {
                events.ForEach(e => text.AppendLine(e));
                events.Clear();
            }
            var top = activities.LastOrDefault();
            text.Append(top == null ? "(app closed)\n" : windows.TryGetValue(top, out var window) ? screen.Render(window) : $"== {top.GetType().Name} ==\n");
            lock (PhoneHost.Open)
                foreach (var open in PhoneHost.Open)
                {
                    text.AppendLine($"-- {open.Kind}: {open.Title} --");
                    if (!string.IsNullOrEmpty(open.Message))
                        text.AppendLine(open.Message);
                    open.Lines.ForEach(l => text.AppendLine(l));
                    text.AppendLine(string.Join(" ", open.Buttons.Select(b => $"[{b}]")));
                }
            return text.ToString();
        });
    }

    private void Event(string text)
    {
        lock (events) events.Add(text);
    }

    private Window TopWindow => activities.Count > 0 && windows.TryGetValue(activities[^1], out var window) ? window
        : throw new Refused("no page is shown");

    private void OnPage(string command, string rest)
    {
        string[] args = rest.StartsWith('"') ? rest[1..].Split('"', 2) : rest.Split(' ', 2);
        string target = args[0], value = args.ElementAtOrDefault(1)?.Trim() ?? "";
        switch (command)
        {
            case "tap": screen.Tap(TopWindow, rest.Trim('"')); break;
            case "type": screen.Type(TopWindow, target, value); break;
            case "pick": screen.Pick(TopWindow, target, value); break;
            case "toggle": screen.Toggle(TopWindow, rest.Trim('"')); break;
            case "menu": screen.Menu(TopWindow); break;
            default: throw new Refused("unknown command: " + command);
        }
    }

    /// <summary>Answers what is open on top: its button, then the text; a whole answer that starts with no button
    /// is taken as one (a button with spaces, a file chooser's path).</summary>
    private void Answer(string rest)
    {
        var open = PhoneHost.Open.LastOrDefault() ?? throw new Refused("nothing is open");
        string[] args = rest.Split(' ', 2);
        if (!open.Buttons.Contains(args[0], StringComparer.OrdinalIgnoreCase))
            args = [rest];
        if (!open.Answer(args[0], args.ElementAtOrDefault(1)))
            throw new Refused($"{open.Kind} does not take {rest}");
    }

    /// <summary>Back closes what is open (Cancel), else goes to the page, else finishes the activity.</summary>
    private void Back()
    {
        if (PhoneHost.Open.LastOrDefault() is { } open)
        {
            foreach (var button in new[] { "Cancel", "Deny", "Back" })
                if (open.Answer(button, null))
                    return;
            return;
        }
        if (activities.LastOrDefault() is { } top && !(windows.TryGetValue(top, out var window) && screen.Back(window)))
            top.OnBackPressed();
    }

    /// <summary>Android's start of an activity: one of the app's by its class, else the system's screen for the action.</summary>
    private void StartActivity(Activity from, Intent intent, int requestCode)
    {
        if (intent.Component != null)
        {
            ui.Post(() => Launch(intent));
            return;
        }
        void Reply(Result result, Intent data)
        {
            if (requestCode >= 0)
                PhoneHost.ActivityResult(from, requestCode, result, data);
        }
        OpenRequest open = intent.Action switch
        {
            BluetoothAdapter.ActionRequestEnable => Ask("dialog", "An app wants to turn on Bluetooth", ["Allow", "Deny"], (button, text) =>
            {
                if (button == "Allow")
                    BluetoothAdapter.DefaultAdapter?.Enable();
                Reply(button == "Allow" ? Android.App.Result.Ok : Android.App.Result.Canceled, null);
                return true;
            }),
            BluetoothAdapter.ActionRequestDiscoverable => Ask("dialog", "An app wants to make your phone visible to other Bluetooth devices", ["Allow", "Deny"], (button, text) => true),
            Intent.ActionOpenDocument or Intent.ActionCreateDocument or "android.intent.action.GET_CONTENT" when (bool?)PhoneHost.Settings["documents"] != false =>
                Ask("file chooser", intent.Action == Intent.ActionCreateDocument ? "Save as " + intent.GetStringExtra(Intent.ExtraTitle) : "Open " + intent.Type, ["Open", "Cancel"], (button, text) =>
                {
                    string path = button == "Cancel" ? null : Path.GetFullPath(text ?? button);
                    if (path != null && intent.Action == Intent.ActionCreateDocument)
                        File.Create(Directory.Exists(path) ? path = Path.Combine(path, intent.GetStringExtra(Intent.ExtraTitle)) : path).Dispose();
                    if (path != null && !File.Exists(path))
                        return false;
                    Reply(path == null ? Android.App.Result.Canceled : Android.App.Result.Ok,
                        path == null ? null : new Intent().SetData(Android.Net.Uri.Parse(new Uri(path).AbsoluteUri)));
                    return true;
                }),
            Intent.ActionChooser => ShareChooser(intent),
            "android.settings.ACTION_NOTIFICATION_LISTENER_SETTINGS" => NotificationAccess(),
            _ when intent.Action?.StartsWith("android.settings.") == true => Ask("settings", intent.Action, ["Back"], (button, text) => true),
            _ => throw new ActivityNotFoundException("No Activity found to handle " + intent),
        };
        PhoneHost.AddOpen(open);
    }

    private static OpenRequest Ask(string kind, string title, string[] buttons, Func<string, string, bool> answer)
    {
        var open = new OpenRequest { Kind = kind, Title = title };
        open.Buttons.AddRange(buttons);
        open.Answer = (button, text) =>
        {
            button = buttons.FirstOrDefault(b => string.Equals(b, button, StringComparison.OrdinalIgnoreCase)) ?? (kind == "file chooser" ? button : null);
            if (button == null || !answer(button, text))
                return false;
            PhoneHost.RemoveOpen(open);
            return true;
        };
        return open;
    }

    /// <summary>Creates the activity an intent names and brings it to the front; a NoHistory activity left behind finishes.</summary>
    private void Launch(Intent intent)
    {
        var activity = (Activity)Activator.CreateInstance(app.GetType(intent.Component.ClassName, true));
        activity.Intent = intent;
        var previous = activities.LastOrDefault();
        if (previous != null)
            PhoneHost.Lifecycle(previous, "pause");
        activities.Add(activity);
        PhoneHost.Lifecycle(activity, "create");
        if (activity is MauiAppCompatActivity)
            windows[activity] = screen.CreateWindow(IPlatformApplication.Current.Application);
        PhoneHost.Lifecycle(activity, "start");
        PhoneHost.Lifecycle(activity, "resume");
        if (previous == null)
            return;
        PhoneHost.Lifecycle(previous, "stop");
        if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            Finish(previous);
    }

    /// <summary>Takes a finished activity off the stack; the one below comes back to the front.</summary>
    private void Finish(Activity activity)
    {
        int index = activities.IndexOf(activity);
        if (index < 0)
            return;
        bool top = index == activities.Count - 1;
        if (top)
            PhoneHost.Lifecycle(activity, "pause");
        PhoneHost.Lifecycle(activity, "stop");
        PhoneHost.Lifecycle(activity, "destroy");
        activities.RemoveAt(index);
        if (windows.Remove(activity, out var window))
            ((IWindow)window).Destroying();
        if (top && activities.LastOrDefault() is { } next)
        {
            PhoneHost.Lifecycle(next, "start");
            PhoneHost.Lifecycle(next, "resume");
        }
    }

    public void Dispose() => quit = true;
}
