// The stand-in controller (stubs/Device): its settings, read from device.json.
using System.Text.Json;

namespace DeviceStandIn;

public sealed class DeviceSettings
{
    public string HardwareModel { get; set; } = "";
    public int HardwareType { get; set; }
    /// <summary>Product name a firmware image's header must carry to be taken.</summary>
    public string ImageProduct { get; set; } = "";
    public string SerialNumber { get; set; } = "";
    public DateTime ManufactureDate { get; set; }
    /// <summary>major.minor.build.type, as the firmware image header encodes it.</summary>
    public string FirmwareVersion { get; set; } = "0.0.0.0";
    public DateTime FirmwareDate { get; set; }
    /// <summary>Autopilot application: major.minor.build.type (type 0 is a release build).</summary>
    public string ApVersion { get; set; } = "0.0.0.0";
    public DateTime ApDate { get; set; }
    public int ApExpireGpsWeek { get; set; }
    public string MonitorVersion { get; set; } = "0.0";
    public DateTime MonitorDate { get; set; }
    public string ImuVersion { get; set; } = "0.0";
    public DateTime ImuDate { get; set; }
    /// <summary>False: no autopilot application runs, so autopilot (0xBE) requests go unanswered.</summary>
    public bool Autopilot { get; set; } = true;
    public int UartPort { get; set; } = 18120;
    public Dictionary<string, int> Rfcomm { get; set; } = new();
    public Dictionary<string, string> Taps { get; set; } = new();
    public List<string> Licenses { get; set; } = new();
    public double AutocalSeconds { get; set; } = 20;
    public List<SummaryItem> AutocalResults { get; set; } = new();

    public static DeviceSettings Load(string? path = null)
    {
        var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        return JsonSerializer.Deserialize<DeviceSettings>(File.ReadAllText(path ?? Path.Combine(AppContext.BaseDirectory, "device.json")), options)!;
    }

    /// <summary>Moves every listener to a free loopback port (for tests).</summary>
    public DeviceSettings WithFreePorts()
    {
        UartPort = 0;
        foreach (var uuid in Rfcomm.Keys.ToList()) Rfcomm[uuid] = 0;
        return this;
    }
}

/// <summary>One result of an auto-calibration run, as the summary data TAPs report it.</summary>
public sealed class SummaryItem
{
    public string Name { get; set; } = "";
    public double Value { get; set; }
    public string Source { get; set; } = "";
    public int Rank { get; set; }
}
