/*
 * These tests drive a TestPhone through the menu to the Beacon page and simulate holding an NFC
 * beacon, which is a temp file of tag records. They check what the page shows and what it writes
 * back to that file. OpenBeaconPage writes the tag and opens the page. Each "nfc" command is one
 * hold: the tag is read, and any power or configuration change chosen since the last hold is
 * written then. Beacon reads the stored values back so a test can compare them after a hold.
 */
using System.Text.Json.Nodes;

namespace ShifterApp.Tests;

/// <summary>Beacons: the menu's Beacon page reads an NFC beacon held to the phone, sets its power, configures it.</summary>
public class BeaconTests
{
    // Spaced as the app never writes it, so any write changes the file's text.
    private const string Values = """
        {"powermode": "On", "txpower": "4", "advinterval": "1500", "accrmsinterval": "1", "accminmaxinterval": "1",
         "accOdr": "1", "accFs": "2", "fwversion": "1.0.4", "beaconId": "100234", "mac": "C4:7F", "color": "blue"}
        """;

    /// <summary>
    /// Each test gets its own temp file, because xUnit builds a new class instance per test;
    /// OpenBeaconPage overwrites it with the tag before the phone starts.
    /// </summary>
    private readonly string beacon = Path.GetTempFileName();

    /// <summary>A phone on the Beacon page; the beacon file is a one-record NDEF tag holding the values.</summary>
    private TestPhone OpenBeaconPage(out string screen, string values = Values, bool nfcOn = true)
    {
        // The tag is a JSON array with one record whose payload is the values object as a string,
        // so Beacon has to parse twice: once for the array, once for the payload.
        File.WriteAllText(beacon, new JsonArray(new JsonObject { ["mimeType"] = "application/json", ["payload"] = values }).ToJsonString());
        // The settings callback enables or disables NFC and points the phone at this file as the
        // beacon it will read on each "nfc" command.
        var phone = new TestPhone(s => s["nfc"] = new JsonObject { ["enabled"] = nfcOn, ["beacon"] = beacon });
        phone.StartToDeviceList();
        phone.Send("menu");
        screen = phone.Send("tap Beacon");
        return phone;
    }

    /// <summary>
    /// Takes the first record's payload string and parses it again, so tests compare single fields,
    /// not text whose spacing the app may change.
    /// </summary>
    private JsonNode Beacon => JsonNode.Parse((string)JsonNode.Parse(File.ReadAllText(beacon))[0]["payload"]);

    [Fact]
    public void MenuBeaconItemOpensThePage()
    {
        using var phone = OpenBeaconPage(out string screen);
        Assert.Contains("== BeaconDetailsPage: Beacon ==", screen);
        Assert.Contains("Hold a beacon to the back of the phone.", screen);
    }

    [Fact]
    public void HoldingTheBeaconShowsItsValuesAndOnlyReadsIt()
    {
        using var phone = OpenBeaconPage(out _);
        string before = File.ReadAllText(beacon);
        string screen = phone.Send("nfc");
        Assert.Contains("Beacon C4:7F\nSN : 100234\n1.0.4\n", screen);
        Assert.Contains("switch (on)", screen);
        Assert.Contains("- Advertising interval | 1500", screen);
        Assert.Contains("- color | blue", screen);
        Assert.DoesNotContain("Hold a beacon", screen);
        // Comparing raw text works because of the spacing in Values: a hold that only reads leaves
        // the file byte for byte the same.
        Assert.Equal(before, File.ReadAllText(beacon));
    }

    [Fact]
    public void PowerSwitchIsWrittenAtTheNextHold()
    {
        using var phone = OpenBeaconPage(out _);
        phone.Send("nfc");
        Assert.Contains("to set its power", phone.Send("toggle OperationSwitch"));

        string screen = phone.Send("nfc");
        // Only powermode changes: advinterval keeps 1500, so the write keeps every other value.
        Assert.Equal(("Off", "1500"), ((string)Beacon["powermode"], (string)Beacon["advinterval"]));
        Assert.Contains("- Power mode | Off", screen);
        Assert.DoesNotContain("to set its power", screen);
    }

    [Fact]
    public void PickedValuesAreWrittenAtTheNextHold()
    {
        using var phone = OpenBeaconPage(out _);
        phone.Send("nfc");
        phone.Send("tap Configuration");
        phone.Send("pick AdvInterval 1000");
        Assert.Contains("apply the configuration", phone.Send("pick FSPicker 8"));

        string screen = phone.Send("nfc");
        // txpower stays "4" while advinterval and accFs take the picked 1000 and 8: only the
        // picked fields change.
        Assert.Equal(("1000", "8", "4"), ((string)Beacon["advinterval"], (string)Beacon["accFs"], (string)Beacon["txpower"]));
        Assert.Contains(": <1000>  #AdvInterval", screen);
        Assert.DoesNotContain("apply the configuration", screen);
    }

    [Fact]
    public void LeavingStopsReadingAndDropsThePendingWrite()
    {
        using var phone = OpenBeaconPage(out _);
        phone.Send("nfc");
        phone.Send("toggle OperationSwitch");
        phone.Send("menu");
        phone.Send("tap About");
        // After leaving, nothing listens for the tag. Returning shows "On" and the file still says
        // "On", so the toggle made before leaving was never written.
        Assert.Contains("? nothing reads NFC tags", phone.Send("nfc"));

        phone.Send("menu");
        phone.Send("tap Beacon");
        Assert.Contains("- Power mode | On", phone.Send("nfc"));
        Assert.Equal("On", (string)Beacon["powermode"]);
    }

    [Fact]
    public void SwitchBackAndDetailsTabDropPendingWrites()
    {
        using var phone = OpenBeaconPage(out _);
        phone.Send("nfc");
        string before = File.ReadAllText(beacon);
        phone.Send("toggle OperationSwitch");
        // A second toggle restores the read state, so the prompt disappears and no write is
        // pending.
        Assert.DoesNotContain("to set its power", phone.Send("toggle OperationSwitch"));
        phone.Send("tap Configuration");
        phone.Send("pick AdvInterval 1000");
        phone.Send("tap Details");
        phone.Send("nfc");
        Assert.Equal(before, File.ReadAllText(beacon));
    }

    [Fact]
    public void UnreportedOrUnknownValuesShowTheDefaults()
    {
        // advinterval becomes "N/A" and txpower becomes "7"; the replace on "\"4\"" matches only
        // txpower, since no other value is exactly "4" in quotes. The pickers then show 1500 and
        // 4.
        using var phone = OpenBeaconPage(out _, Values.Replace("\"1500\"", "\"N/A\"").Replace("\"4\"", "\"7\""));
        phone.Send("nfc");
        string screen = phone.Send("tap Configuration");
        Assert.Contains(": <1500>  #AdvInterval", screen);
        Assert.Contains(": <4>  #TransmitPower", screen);
    }

    [Fact]
    public void NfcOffOpensTheNfcSettings()
    {
        using var phone = OpenBeaconPage(out string screen, nfcOn: false);
        // With NFC off, opening the page opens the system NFC settings; answering Back returns
        // with NFC still off, so a hold is not read.
        Assert.Contains("-- settings: android.settings.NFC_SETTINGS --", screen);
        phone.Send("answer Back");
        Assert.Contains("? nothing reads NFC tags", phone.Send("nfc"));
    }
}
