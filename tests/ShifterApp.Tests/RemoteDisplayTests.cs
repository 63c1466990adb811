using Shifter.Tsip;

namespace ShifterApp.Tests;

/// <summary>The remote display: unlocking it and showing its two lines, its six keys, locking it on leaving.</summary>
public class RemoteDisplayTests
{
    private static string OpenRemoteDisplay(TestPhone phone)
    {
        // Allowing Bluetooth, tapping the paired device and allowing location reaches the details
        // page, whose row opens the display.
        phone.StartToDeviceList();
        phone.Send("answer Allow");
        phone.Send("tap NAV-900:5834R00123");
        phone.Send("answer Allow");
        // The app asks for the first screen half a second after the page opens: wait for it, as a user would.
        return phone.Until("tap Remote display", "System Info  #LabelTwo");
    }

    [Fact]
    public void OpeningUnlocksTheDisplayAndShowsItsTwoLines()
    {
        DeviceStandIn.Controller controller = null;
        using var phone = new TestPhone(s => controller = TestPhone.StartController(s));
        using var _ = controller;
        string screen = OpenRemoteDisplay(phone);
        Assert.True(controller.RdiOn);
        Assert.Contains("Main Menu  #LabelOne", screen);
        Assert.Contains("System Info  #LabelTwo", screen);
        Assert.DoesNotContain("(busy)", screen);
    }

    [Fact]
    public void TheKeysMoveThroughTheControllersMenuAndTheScreenFollows()
    {
        DeviceStandIn.Controller controller = null;
        using var phone = new TestPhone(s => controller = TestPhone.StartController(s));
        using var _ = controller;
        OpenRemoteDisplay(phone);
        phone.Send("wait 2.5");
        Assert.Contains("Vehicle  #LabelTwo", phone.Send("tap downButton"));
        string screen = phone.Send("tap enterButton");
        Assert.Contains("Vehicle  #LabelOne", screen);
        Assert.Contains("Demo Tractor  #LabelTwo", screen);
        Assert.Contains("Vehicle  #LabelTwo", phone.Send("tap escButton"));
        Assert.Contains("Auto Cal  #LabelTwo", phone.Send("tap rightButton"));
        Assert.Contains("Vehicle  #LabelTwo", phone.Send("tap upButton"));
        Assert.Contains("System Info  #LabelTwo", phone.Send("tap leftButton"));
        Assert.Equal(new[] { "Main Menu", "System Info" }, controller.Screen);
    }

    [Fact]
    public void LeavingLocksTheDisplayAgain()
    {
        DeviceStandIn.Controller controller = null;
        using var phone = new TestPhone(s => controller = TestPhone.StartController(s));
        using var _ = controller;
        OpenRemoteDisplay(phone);
        Assert.Contains("== DeviceDetailsPage", phone.Send("back"));
        Assert.True(SpinWait.SpinUntil(() => !controller.RdiOn, 5000));
    }

    [Fact]
    public void AScreenReplyGivesItsLineCursorModeAndAll17Characters()
    {
        // The reply is 32 bytes: three header bytes, three cursor bytes, one byte, 17 characters,
        // then zero padding.
        var reply = new TSIPPacket(Convert.FromHexString("8F8C01" + "050103" + "00" + Convert.ToHexString("ABCDEFGHIJKLMNOPQ"u8) + "000000000000" + "0000"));
        Assert.True(AgRemoteDataPacket.IsValidResponse(reply));
        var content = AgRemoteDataPacket.GetDisplayContent(reply);
        // The asserted order is line, cursor X, cursor Y, cursor mode; GetDisplayContent gives all
        // 17 characters.
        Assert.Equal(new byte[] { 0, 5, 1, 3 }, new[] { content.GetLineNumber(), content.GetCursorX(), content.GetCursorY(), content.GetCursorMode() });
        Assert.Equal("ABCDEFGHIJKLMNOPQ", content.GetDisplayContent());
    }

    [Fact]
    public void OnlyAWholeScreenReplyIsTakenForTheScreen()
    {
        var onOffReply = new TSIPPacket(Convert.FromHexString("8F8C0306000000000095"));
        Assert.True(RDIOnOFFPacket.IsValidResponse(onOffReply));
        Assert.False(AgRemoteDataPacket.IsValidResponse(onOffReply));
        // cutShort is 29 bytes, three fewer than the 32-byte reply above, and is not accepted as a
        // screen.
        var cutShort = new TSIPPacket(Convert.FromHexString("8F8C01000101004D61696E204D656E7500000000000000000000000000"));
        Assert.False(AgRemoteDataPacket.IsValidResponse(cutShort));
    }
}
