using System.Text.Json.Nodes;
using DeviceStandIn;

namespace ShifterApp.Tests;

/// <summary>Firmware update: the page, picking and checking the image, the Bluetooth share's transfer to done or failed.</summary>
public class UpdateTests
{
    /// <summary>
    /// Row text of the paired controller, name and serial joined by a colon; it both opens the
    /// device and chooses the Bluetooth share target.
    /// </summary>
    const string Device = "NAV-900:5834R00123";

    /// <summary>The phone on the controller's update page, notification access given.</summary>
    sealed class Update : IDisposable
    {
        public readonly TestPhone Phone;
        /// <summary>
        /// Set inside the settings callback when the phone is built.
        /// </summary>
        public Controller Controller;
        public string Screen;

        public Update(Action<DeviceSettings> device = null)
        {
            Phone = new TestPhone(s =>
            {
                Controller = TestPhone.StartController(s, device);
                // Granted up front so the update page asks only for notification access.
                s["permissions"] = new JsonArray(new[] { "BLUETOOTH_CONNECT", "BLUETOOTH_SCAN", "ACCESS_FINE_LOCATION", "ACCESS_COARSE_LOCATION" }
                    .Select(p => JsonValue.Create("android.permission." + p)).ToArray());
            });
            Phone.StartToDeviceList();
            Send("tap " + Device);
            // The device page can show before its menu is filled, so the test waits for the update
            // entry before tapping it.
            Until("- Update firmware");
            Send("tap Update firmware");
        }

        public string Send(string command) => Screen = Phone.Send(command);

        /// <summary>Lets time pass until the screen shows one of the texts: on a busy machine the app's delays run late.</summary>
        public string Until(params string[] texts)
        {
            // At most 30 waits of 0.5 s, about 15 s of app time; whatever shows then is returned
            // and the caller's assert fails on it.
            for (int i = 0; i < 30 && !texts.Any(Screen.Contains); i++)
                Send("wait 0.5");
            return Screen;
        }

        public string AllowNotifications()
        {
            // The first Allow answers the prompt and opens the notification-access settings, the
            // second allows it there.
            Send("answer Allow");
            return Send("answer Allow");
        }

        /// <summary>An image whose header names the product (bytes 20..27) and the packed version (int32 at 84).</summary>
        public string Pick(string product, int major, int minor, int build, int type, string name = "fw.img")
        {
            var data = new byte[4096];
            System.Text.Encoding.ASCII.GetBytes(product).CopyTo(data, 20);
            // Packs major into bits 31 to 24, minor into 23 to 16, build from bit 6 and type below
            // it; 6, 11, 2, 1 gives 0x060B0081, written in the machine's byte order.
            BitConverter.GetBytes(major << 24 | minor << 16 | build << 6 | type).CopyTo(data, 84);
            string path = Path.Combine(Phone.DataFolder, name);
            File.WriteAllBytes(path, data);
            Send("tap AddButton");
            Send("answer " + path);
            // The page checks the file once picked, so the wait ends on either an alert or the
            // ready button.
            return Until("-- alert", "Update now");
        }

        /// <summary>Update now, confirm, share by Bluetooth to the controller, let the transfer run.</summary>
        public string UpdateNow()
        {
            // OK confirms, Bluetooth picks the share, the device row picks the target, then it
            // waits for either outcome.
            Send("tap UpdateButton");
            Send("answer OK");
            Send("answer Bluetooth");
            Send("answer " + Device);
            return Until("Upload complete", "Unable to update");
        }

        public void Dispose()
        {
            Phone.Dispose();
            Controller.Dispose();
        }
    }

    [Fact]
    public void UpdatePageAsksForNotificationAccessThenShowsTheDevice()
    {
        using var u = new Update();
        Assert.Contains("Notification access", u.Screen);
        Assert.Contains("-- settings: Notification access --", u.Send("answer Allow"));
        string screen = u.Send("answer Allow");
        Assert.Contains("NAV-900", screen);
        Assert.Contains("V.6.10", screen);
        Assert.Contains("Select file", screen);
    }

    [Fact]
    public void PickedImageIsShownAndRemovedAgain()
    {
        using var u = new Update();
        u.AllowNotifications();
        Assert.Contains("fw.img", u.Pick("SHIFTER", 6, 11, 2, 1));
        Assert.Contains("Update now", u.Screen);
        string screen = u.Send("tap RemoveFile");
        Assert.DoesNotContain("Update now", screen);
        Assert.Contains("Select file", screen);
    }

    [Fact]
    public void UpdateSendsTheImageThroughTheBluetoothShareToTheController()
    {
        using var u = new Update();
        u.AllowNotifications();
        u.Pick("SHIFTER", 6, 11, 2, 1);
        string screen = u.UpdateNow();
        Assert.Contains("Upload complete", screen);
        Assert.Equal("6.011.002.1", u.Controller.FirmwareVersion);
        u.Send("tap BackIcon");
        // The device page refreshes the version later, so the test waits for the new one.
        Assert.Contains("V.6.11", u.Until("V.6.11"));
    }

    [Fact]
    public void RefusedTransferEndsInFailureAndRetryReturnsToFileSelection()
    {
        using var u = new Update(d => d.ImageProduct = "OTHER");
        u.AllowNotifications();
        u.Pick("SHIFTER", 6, 11, 2, 1);
        Assert.Contains("Unable to update", u.UpdateNow());
        Assert.Equal("6.010.120.1", u.Controller.FirmwareVersion);
        Assert.Contains("Select file", u.Send("tap Retry"));
    }

    [Fact]
    public void HeaderAndVersionChecksShowTheirAlerts()
    {
        using var u = new Update();
        u.AllowNotifications();
        Assert.Contains("fw.img is not a firmware file for NAV-900", u.Pick("NICKEL", 6, 11, 2, 1));
        u.Send("answer OK");
        // Same version as the controller already runs.
        Assert.Contains("already runs version 6.010.120.1", u.Pick("SHIFTER", 6, 10, 120, 1));
        u.Send("answer OK");
        // Build is bits 15-6, type (bits 5-0) modulo 10.
        Assert.Contains("older version 6.009.1023.3", u.Pick("SHIFTER", 6, 9, 1023, 13));
        // Cancelling the downgrade alert leaves no file selected.
        Assert.DoesNotContain("Update now", u.Send("answer Cancel"));
        // Same header as an accepted image; only the .bin name differs.
        Assert.Contains("The selected file can't be read", u.Pick("SHIFTER", 6, 11, 2, 1, "fw.bin"));
        u.Send("answer OK");
        u.Pick("SHIFTER", 6, 9, 0, 0);
        // Downgrade accepts the older image and the page becomes ready.
        Assert.Contains("Update now", u.Send("answer Downgrade"));
        // Versions compare by number: 10.x is newer than 6.x.
        u.Send("tap RemoveFile");
        Assert.Contains("Update now", u.Pick("SHIFTER", 10, 0, 0, 0));
    }
}
