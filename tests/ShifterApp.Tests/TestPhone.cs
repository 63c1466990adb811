using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ShifterApp.Tests;

/// <summary>
/// Starts the stand-in phone in-process on a data folder of its own, with the phone's settings (stubs/Phone/phone.json)
/// changed as a test needs.
/// </summary>
public sealed class TestPhone : IDisposable
{
    private static readonly JsonDocumentOptions Comments = new() { CommentHandling = JsonCommentHandling.Skip };

    public string DataFolder { get; }
    public string SettingsPath { get; }
    public Phone.Phone Phone { get; private set; }

    public TestPhone(Action<JsonObject> changeSettings = null, string dataFolder = null)
    {
        DataFolder = dataFolder ?? Directory.CreateTempSubdirectory("shifter-test-").FullName;
        var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "phone.json")), null, Comments).AsObject();
        changeSettings?.Invoke(settings);
        SettingsPath = Path.Combine(DataFolder, "phone.json");
        File.WriteAllText(SettingsPath, settings.ToJsonString());
    }

    /// <summary>
    /// Starts the stand-in controller on free loopback ports and points the phone's paired device (its RFCOMM services)
    /// and the UART daemon port at it.
    /// </summary>
    public static DeviceStandIn.Controller StartController(JsonObject settings, Action<DeviceStandIn.DeviceSettings> changeDevice = null)
    {
        var deviceSettings = DeviceStandIn.DeviceSettings.Load().WithFreePorts();
        changeDevice?.Invoke(deviceSettings);
        var controller = new DeviceStandIn.Controller(deviceSettings).Start();
        foreach (var device in settings["bluetooth"]["services"].AsObject())
            foreach (var (uuid, port) in controller.RfcommPorts)
                device.Value[uuid] = "127.0.0.1:" + port;
        settings["ports"] = new JsonObject { ["18120"] = controller.UartPort };
        return controller;
    }

    /// <summary>Starts the app; the screen once it has settled.</summary>
    public string Start()
    {
        Phone = new Phone.Phone(SettingsPath, DataFolder);
        return Phone.Start();
    }

    public string Send(string command) => Phone.Send(command);

    /// <summary>Sends the command, then lets time pass until the screen matches the pattern (a few seconds at most).</summary>
    public string Until(string command, string pattern)
    {
        string screen = Send(command);
        for (int i = 0; i < 25 && !Regex.IsMatch(screen, pattern); i++)
            screen = Send("wait 0.2");
        return screen;
    }

    /// <summary>Starts the app with storage granted and the terms agreed: the screen shows the device list.</summary>
    public string StartToDeviceList()
    {
        Start();
        Send("answer Allow");
        return Send("tap Agree");
    }

    public void Dispose() => Phone?.Dispose();
}
