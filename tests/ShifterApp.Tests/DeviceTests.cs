using System.Text.Json.Nodes;
using DeviceStandIn;
using Shifter.Tsip;

namespace ShifterApp.Tests;

/// <summary>The device list (paired, found, Bluetooth off, none), connecting, the device details page with its
/// actions, the device information page; the TSIP framing the app and the controller rest on.</summary>
public class DeviceTests
{
    /// <summary>
    /// The paired device's name, which both the list and Connect match on.
    /// </summary>
    const string Paired = "NAV-900:5834R00123";

    /// <summary>The phone with the controller stand-in running; the device list once Bluetooth is allowed.</summary>
    sealed class Rig : IDisposable
    {
        public readonly TestPhone Phone;
        public Controller Controller;
        public string Screen;

        public Rig(Action<DeviceSettings> device = null, Action<JsonObject> phone = null)
        {
            // Controller is set inside the settings callback, so it exists only once TestPhone has
            // run that callback; the optional phone callback runs after it and can override
            // settings.
            Phone = new TestPhone(s => { Controller = TestPhone.StartController(s, device); phone?.Invoke(s); });
            Phone.StartToDeviceList();
            Send("answer Allow");
        }

        /// <summary>
        /// Every command stores its result, so Screen always holds the latest screen.
        /// </summary>
        public string Send(string command) => Screen = Phone.Send(command);

        /// <summary>Taps the paired device and allows the location it asks for: the details page.</summary>
        public string Connect()
        {
            Send("tap " + Paired);
            return Send("answer Allow");
        }

        /// <summary>
        /// The phone is disposed before the controller it was connected to.
        /// </summary>
        public void Dispose()
        {
            Phone.Dispose();
            Controller.Dispose();
        }
    }

    [Fact]
    public void AllowingBluetoothListsThePairedDevice()
    {
        using var rig = new Rig();
        Assert.Contains("-- Paired --", rig.Screen);
        Assert.Contains("- " + Paired + " | 00:11:22:AA:BB:CC", rig.Screen);
        Assert.DoesNotContain("No devices found", rig.Screen);
    }

    [Fact]
    public void BluetoothOffShowsItsPanelWhoseButtonTurnsItOn()
    {
        using var phone = new TestPhone(s => { s["bluetooth"]["enabled"] = false; s.Remove("uart"); });
        string screen = phone.StartToDeviceList();
        Assert.Contains("Bluetooth is turned off.", screen);
        Assert.Contains("BLUETOOTH_CONNECT", phone.Send("tap TurnOnBluetooth"));
        phone.Send("answer Allow");
        Assert.Contains("An app wants to turn on Bluetooth", phone.Send("tap TurnOnBluetooth"));
        screen = phone.Send("answer Allow");
        Assert.Contains("- " + Paired, screen);
        Assert.DoesNotContain("Bluetooth is turned off.", screen);
    }

    [Fact]
    public void TurningBluetoothOnWithLocationOffAsksForLocationOnce()
    {
        using var phone = new TestPhone(s => { s["bluetooth"]["enabled"] = false; s["location"]["gps"] = false; s.Remove("uart"); });
        phone.StartToDeviceList();
        foreach (var command in new[] { "tap TurnOnBluetooth", "answer Allow", "tap TurnOnBluetooth", "answer Allow" })
            phone.Send(command);
        // After both grants and half a second of waiting, exactly one screen line is the location
        // dialog, so it is not shown twice.
        Assert.Single(phone.Send("wait 0.5").Split('\n'), line => line == "-- dialog: Location is off --");
    }

    [Fact]
    public void NothingPairedOrFoundShowsTheNoDevicesPanel()
    {
        // An empty bonded list, with nothing discoverable, leaves the list with no rows.
        using var phone = new TestPhone(s => { s["bluetooth"]["bonded"] = new JsonArray(); s.Remove("uart"); });
        phone.StartToDeviceList();
        Assert.Contains("No devices found", phone.Send("answer Allow"));
    }

    [Fact]
    public void AScanListsADiscoverableDeviceUnderAvailable()
    {
        using var rig = new Rig(phone: s => s["bluetooth"]["discoverable"] = new JsonArray(
            new JsonObject { ["name"] = "NAV-500:6001R00042", ["address"] = "00:11:22:DD:EE:FF" }));
        Assert.Contains("-- Available --", rig.Screen);
        Assert.Contains("- NAV-500:6001R00042 | 00:11:22:DD:EE:FF", rig.Screen);
    }

    [Fact]
    public void ScanningWithLocationOffAsksToTurnItOnAndListsNothingFound()
    {
        using var rig = new Rig(phone: s =>
        {
            s["location"]["gps"] = false;
            s["bluetooth"]["discoverable"] = new JsonArray(new JsonObject { ["name"] = "NAV-500:6001R00042", ["address"] = "00:11:22:DD:EE:FF" });
        });
        Assert.Contains("-- dialog: Location is off --", rig.Screen);
        Assert.DoesNotContain("NAV-500", rig.Screen);
        // The dialog's OK opens the system location settings, and the discoverable device is never
        // listed.
        Assert.Contains("LOCATION_SOURCE_SETTINGS", rig.Send("answer OK"));
    }

    [Fact]
    public void TappingTheDeviceOpensItsDetailsFromTheController()
    {
        using var rig = new Rig(d => { d.HardwareModel = "NAV-960"; d.SerialNumber = "6100R00777"; d.FirmwareVersion = "7.2.5.1"; });
        string screen = rig.Connect();
        Assert.Contains("== DeviceDetailsPage", screen);
        Assert.Contains("NAV-960  #ControllerType", screen);
        Assert.Contains("SN : 6100R00777  #SerialNumber", screen);
        Assert.Contains("V.7.2  #FirmwareVersion", screen);
        Assert.True(rig.Controller.OpenLinks >= 2);
    }

    [Fact]
    public void BackFromTheDetailsDisconnects()
    {
        using var rig = new Rig();
        rig.Connect();
        string screen = rig.Send("back");
        Assert.Contains("== DeviceListPage", screen);
        Assert.True(SpinWait.SpinUntil(() => rig.Controller.OpenLinks == 0, 3000));
    }

    [Fact]
    public void AControllerNotRunningEndsInTheAlertAndTheList()
    {
        using var phone = new TestPhone(s => TestPhone.StartController(s).Dispose());
        phone.StartToDeviceList();
        phone.Send("answer Allow");
        phone.Send("tap " + Paired);
        string screen = phone.Send("answer Allow");
        Assert.Contains("-- alert: Failed --", screen);
        Assert.Contains("Unable to connect to the selected device.", screen);
        screen = phone.Send("answer OK");
        Assert.Contains("== DeviceListPage", screen);
        Assert.DoesNotContain("(busy)", screen);
    }

    [Fact]
    public void EachActionRowOpensItsPage()
    {
        using var rig = new Rig();
        rig.Connect();
        // The Until pattern anchors at the start, and its lookahead fails if "(busy)" appears
        // anywhere; [\s\S] spans newlines. So the wait ends only when the whole screen has no busy
        // marker.
        foreach (var (row, page) in new[] { ("Licences", "LicensesPage"), ("Autopilot", "APConfigPage"), ("Vehicles", "VehicleListPage"),
                     ("Update firmware", "UpdatePage"), ("Remote display", "RDIPage") })
        {
            // A page blocks back while it waits for the controller (the remote display's first screen comes after
            // half a second): wait until it is no longer busy, as a user would.
            Assert.Contains("== " + page, rig.Phone.Until("tap " + row, @"^(?![\s\S]*\(busy\))"));
            Assert.Contains("== DeviceDetailsPage", rig.Send("back"));
        }
    }

    [Fact]
    public void WithoutAutopilotRepliesItsRowsGiveTheToastAndTheInfoPageSaysSo()
    {
        using var rig = new Rig(d => d.Autopilot = false);
        rig.Connect();
        foreach (var row in new[] { "Autopilot", "Vehicles" })
        {
            string screen = rig.Send("tap " + row);
            Assert.Contains("toast: This feature is not available on the connected device.", screen);
            Assert.Contains("== DeviceDetailsPage", screen);
        }
        // Without autopilot replies the info page shows the notice in place of its rows; the
        // Controller type row is the one checked.
        string info = rig.Send("tap InfoIcon");
        Assert.Contains("Autopilot is not available on this device.", info);
        Assert.DoesNotContain("- Controller type", info);
    }

    [Fact]
    public void TheInfoIconShowsTheControllersRows()
    {
        using var rig = new Rig(d => { d.HardwareType = 5; d.MonitorVersion = "3.4"; d.Taps["vms"] = "\"Orchard 4WD\""; });
        rig.Connect();
        string screen = rig.Send("tap InfoIcon");
        Assert.Contains("== DeviceInfoPage", screen);
        // Monitor version "3.4" shows as "3.04", and the quoted "vms" tap value becomes the
        // Vehicle model row.
        foreach (var row in new[] { "Controller type | NAV-960", "Serial number | 5834R00123", "App version | 5.12.345.0 (R)",
                     "Application date | 2/20/2024", "Application expiry | N/A", "IMU firmware version | 1.07",
                     "IMU firmware date | 6/14/2023", "Monitor version | 3.04", "Monitor date | 11/2/2023", "Vehicle model | Orchard 4WD" })
            Assert.Contains("- " + row, screen);
    }

    [Fact]
    public void ATestBuildShowsItsExpiryMonth()
    {
        // GPS week 2325 began on 28 July 2024.
        using var rig = new Rig(d => { d.ApVersion = "5.12.345.1"; d.ApExpireGpsWeek = 2325; });
        rig.Connect();
        string screen = rig.Send("tap InfoIcon");
        Assert.Contains("- App version | 5.12.345.1 (T)", screen);
        Assert.Contains("- Application expiry | 8/20/2024", screen);
    }

    // ---- TSIP framing, through the app's codec ----

    [Fact]
    public void EncodingDoublesEachDleAndEndsWithDleEtxAndTwoZeros()
    {
        byte[] wire = new TSIPCodec().Encode(new TSIPPacket(new byte[] { 0xBE, 0x10, 0x03, 0x00 }));
        // Frame: DLE (0x10), the data with its 0x10 doubled, so 0x10 becomes 0x10 0x10, then DLE
        // ETX (0x10 0x03), then two zeros. The lone 0x03 in the data stays single.
        Assert.Equal(new byte[] { 0x10, 0xBE, 0x10, 0x10, 0x03, 0x00, 0x10, 0x03, 0x00, 0x00 }, wire);
    }

    [Fact]
    public void DecodingUnstuffsSkipsTrailingBytesAndJoinsAFrameSplitAcrossReads()
    {
        var codec = new TSIPCodec();
        byte[] first = { 0x8F, 0x10, 0x03, 0x10, 0x10 }, second = { 0x45, 0x06, 0x0A, 0x02 };
        byte[] wire = codec.Encode(new TSIPPacket(first)).Concat(codec.Encode(new TSIPPacket(second))).ToArray();
        // first encodes to 13 bytes and second to 9, so wire is 22 long and split is 18. The first
        // read holds the whole first frame plus 5 bytes of the second and returns first. The last
        // 4 bytes (0x10 0x03 0x00 0x00) finish the second frame held by the codec.
        int split = wire.Length - 4;
        Assert.Equal(first, codec.Decode(wire, 0, split).DataBuffer);
        Assert.Equal(second, codec.Decode(wire, split, 4).DataBuffer);
    }

    [Fact]
    public void FramesShorterThanFourBytesAreDropped()
    {
        var codec = new TSIPCodec();
        // The first frame carries three bytes and yields null. The second carries four, including
        // a 0x03 without a DLE before it, which is data and not an end.
        Assert.Null(codec.Decode(new byte[] { 0x10, 0x45, 0x01, 0x02, 0x10, 0x03 }, 0, 6));
        Assert.Equal(new byte[] { 0x45, 0x01, 0x02, 0x03 }, codec.Decode(new byte[] { 0x10, 0x45, 0x01, 0x02, 0x03, 0x10, 0x03 }, 0, 7).DataBuffer);
    }

    sealed class Received : List<TSIPPacket>, TSIPCodec.ITSIPHandler
    {
        /// <summary>
        /// Collects every packet the codec hands to it.
        /// </summary>
        public void ProcessReceivedPacket(TSIPPacket packet) => Add(packet);
    }

    [Fact]
    public void AHandlerGetsThePacketsWhoseLeadingBytesMatchItsWholeKey()
    {
        var codec = new TSIPCodec();
        Received product = new(), anyReply = new();
        codec.AddHandler(0x8FA626, product);
        codec.AddHandler(0x8F, anyReply);
        foreach (byte page in new byte[] { 0x26, 0x08 })
        {
            byte[] wire = codec.Encode(new TSIPPacket(new byte[] { 0x8F, 0xA6, page, 0x00 }));
            codec.Decode(wire, 0, wire.Length);
        }
        // Key 0x8FA626 matches only the packet that starts 8F A6 26; key 0x8F matches both. One
        // packet can reach several handlers.
        Assert.Equal(0x26, Assert.Single(product).DataBuffer[2]);
        Assert.Equal(2, anyReply.Count);
    }
}
