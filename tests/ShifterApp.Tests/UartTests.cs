using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;

namespace ShifterApp.Tests;

/// <summary>UART devices: listed from the peripherals provider, reached through the daemon link, released on leaving.</summary>
public class UartTests
{
    const string Row = "NAV-900 | 5834R00123";

    /// <summary>
    /// Polls the condition until it holds or 5000 ms pass and returns false on timeout, so
    /// asserting on it turns a stall into a failure rather than a hang.
    /// </summary>
    private static bool Eventually(Func<bool> condition) => SpinWait.SpinUntil(condition, 5000);

    /// <summary>The device list, with the permissions it asks for allowed (an open request would take the back key).</summary>
    private static string ToDeviceList(TestPhone phone)
    {
        string screen = phone.StartToDeviceList();
        // Prompts are answered one by one until the screen shows none, since one allowed
        // permission may be followed by another request.
        while (screen.Contains("-- permission:"))
            screen = phone.Send("answer Allow");
        return screen;
    }

    /// <summary>Points the phone's daemon port at a listener of the test's own, taps the row and, once the app
    /// connects, hands the listener to the check.</summary>
    private static void WithOwnDaemon(Action<TcpListener> check)
    {
        // Port 0 lets the OS choose a free port, so runs never collide on it; the chosen port is
        // read back from LocalEndpoint when the phone is built.
        var daemon = new TcpListener(IPAddress.Loopback, 0);
        daemon.Start();
        try
        {
            // The settings callback rewrites the ports map so the app's connection meant for 18120
            // reaches this listener's port instead.
            using var phone = new TestPhone(s => s["ports"] = new JsonObject { ["18120"] = ((IPEndPoint)daemon.LocalEndpoint).Port });
            phone.StartToDeviceList();
            phone.Send("tap " + Row);
            // Pending turns true once the app's connection is queued, so the check can accept it
            // without blocking.
            Assert.True(Eventually(daemon.Pending));
            // The check runs while the phone is still alive, so the app keeps its side open; the
            // finally stops the listener even when an assertion throws.
            check(daemon);
        }
        finally { daemon.Stop(); }
    }

    [Fact]
    public void TheUartGroupListsEachProviderRowUnderItsTypesName()
    {
        // A shifter row, a g10 row and a row of a type the app does not know, which the list shows
        // as Unknown.
        using var phone = new TestPhone(s => s["uart"]["device"] = JsonNode.Parse(
            """[{"serialNumber":"5834R00123","type":"shifter"},{"serialNumber":"G1","type":"g10"},{"serialNumber":"U1","type":"toaster"}]"""));
        string screen = ToDeviceList(phone);
        // Carriage returns are stripped so the expected text, written with bare line feeds,
        // matches on any platform.
        Assert.Contains("-- UART Devices --\n- " + Row + "\n- GFX-750 | G1\n- Unknown | U1\n", screen.Replace("\r", ""));
    }

    [Fact]
    public void TappingAUartDeviceConnectsThroughTheDaemonAndOpensItsDetails()
    {
        DeviceStandIn.Controller controller = null;
        using var phone = new TestPhone(s => controller = TestPhone.StartController(s));
        using var _ = controller;
        phone.StartToDeviceList();
        string screen = phone.Send("tap " + Row);
        Assert.Contains("== DeviceDetailsPage", screen);
        Assert.Contains("NAV-900  #ControllerType", screen);
        Assert.Contains("SN : 5834R00123  #SerialNumber", screen);
        Assert.Contains("V.6.10  #FirmwareVersion", screen);
        Assert.Equal("5834R00123", controller.UartSerial);
        Assert.Equal(1, controller.UartLinks);
    }

    [Fact]
    public void LeavingReleasesTheLinkAndTheDeviceCanBeReachedAgain()
    {
        DeviceStandIn.Controller controller = null;
        using var phone = new TestPhone(s => controller = TestPhone.StartController(s));
        using var _ = controller;
        ToDeviceList(phone);
        phone.Send("tap " + Row);
        Assert.Contains("== DeviceListPage", phone.Send("back"));
        // The list appears at once, but the link closes asynchronously, so the count is polled
        // down to zero.
        Assert.True(Eventually(() => controller.UartLinks == 0));

        Assert.Contains("V.6.10  #FirmwareVersion", phone.Send("tap " + Row));
        // A second tap must connect afresh, leaving one link again rather than two.
        Assert.Equal(1, controller.UartLinks);
    }

    [Fact]
    public void ADeviceWithoutASerialIsReportedNotFoundAndNotConnected()
    {
        DeviceStandIn.Controller controller = null;
        using var phone = new TestPhone(s =>
        {
            controller = TestPhone.StartController(s);
            // The only UART row has an empty serial, so the tap must not reach the daemon.
            s["uart"]["device"] = JsonNode.Parse("""[{"serialNumber":"","type":"g10"}]""");
        });
        using var _ = controller;
        phone.StartToDeviceList();
        // With no serial the row is tapped by its type name alone.
        Assert.Contains("Device not found", phone.Send("tap GFX-750"));
        string screen = phone.Send("answer OK");
        Assert.Contains("== DeviceListPage", screen);
        Assert.DoesNotContain("(busy)", screen);
    }

    /// <summary>The daemon's side of the wire: control packets (the first names the serial, the last before data
    /// asks for the serial bytes), then each TSIP frame (DLE ... DLE ETX and the codec's two zeros) behind a data header.</summary>
    [Fact]
    public void TheLinkOpensWithTheControlPacketThenSendsHeadedTsipFrames() => WithOwnDaemon(daemon =>
    {
        // The 5 s timeout makes a silent app fail the read instead of hanging the test.
        using var link = daemon.AcceptTcpClient();
        link.ReceiveTimeout = 5000;
        byte[] Read(int count) { var bytes = new byte[count]; link.GetStream().ReadExactly(bytes); return bytes; }
        // Packets are read while hex characters 16..20, header bytes 8 and 9, hold 0006, so the
        // loop ends after the first packet with another value, the data packet.
        var packets = new List<(string Header, byte[] Body)>();
        do
        {
            byte[] header = Read(16);
            // Each packet is a 16-byte header and a body whose length is the big-endian int16 at
            // header byte 10; the header is kept as hex, two characters per byte.
            packets.Add((Convert.ToHexString(header), Read(BinaryPrimitives.ReadInt16BigEndian(header.AsSpan(10)))));
        }
        while (packets[^1].Header[16..20] == "0006");

        // Every header shares the same first eight and last four bytes; only bytes 8 to 11 vary.
        Assert.All(packets, p => Assert.Matches("^A3A5832986753001.{8}5C5A7CD6$", p.Header));
        // Bytes 8 to 11 of the first header read 0006, then a body length of 0x0068, that is 104
        // bytes.
        Assert.Equal("00060068", packets[0].Header[16..24]);
        // The first body opens with the serial padded with NULs to 32 bytes.
        Assert.Equal("5834R00123" + new string('\0', 22), Encoding.ASCII.GetString(packets[0].Body, 0, 32));
        Assert.All(packets[^2].Body[32..], b => Assert.Equal(0, b));
        byte[] frame = packets[^1].Body;
        Assert.Equal(0x10, frame[0]);
        Assert.Equal("10030000", Convert.ToHexString(frame[^4..]));
    });

    [Fact]
    public void ALinkTheDaemonDropsIsOpenedAgainWithItsControlPacket() => WithOwnDaemon(daemon =>
    {
        // Accepting and closing at once drops the link; the longer 7 s wait gives the app time to
        // notice the close and dial again.
        daemon.AcceptTcpClient().Close();
        Assert.True(SpinWait.SpinUntil(daemon.Pending, 7000));
        using var link = daemon.AcceptTcpClient();
        link.ReceiveTimeout = 5000;
        var header = new byte[16];
        link.GetStream().ReadExactly(header);
        // The new link must begin again with a control packet, not resume with data.
        Assert.Equal("0006", Convert.ToHexString(header)[16..20]);
    });

    [Fact]
    public void ADaemonWithoutThatSerialClosesTheLinkAndNoReplyReachesThePage()
    {
        DeviceStandIn.Controller controller = null;
        using var phone = new TestPhone(s => controller = TestPhone.StartController(s, d => d.SerialNumber = "5834R00999"));
        using var _ = controller;
        phone.StartToDeviceList();
        string screen = phone.Send("tap " + Row);
        Assert.True(Eventually(() => controller.UartSerial == "5834R00123" && controller.UartLinks == 0));
        Assert.DoesNotContain("#FirmwareVersion", screen);
    }
}
