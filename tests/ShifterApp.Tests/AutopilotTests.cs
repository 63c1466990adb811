/*
 * Drives the app through a scripted phone, with text commands such as "tap", "type" and "answer",
 * against a simulated controller, and checks both the screen text the phone returns and the
 * controller's own state. Open starts both together and walks from the device list to the
 * autopilot page. OpenAutocal goes one step further, to the auto-calibration page, and sets how
 * long a run takes. Until is used for steps whose effect shows on the screen later, with a text or
 * regular expression that the returned screen must contain. Each test disposes the phone and the
 * controller through using.
 */
using DeviceStandIn;

namespace ShifterApp.Tests;

/// <summary>The autopilot page (a value by name, the setup file, a VDB/CFG upload), auto-calibration and its summary.</summary>
public class AutopilotTests
{
    /// <summary>Starts the phone with its own controller and opens the autopilot page from the device details.</summary>
    private static TestPhone Open(out Controller controller, Action<DeviceSettings> device = null)
    {
        // The controller only exists once TestPhone calls this factory with its settings. A lambda
        // cannot capture an out parameter, so the factory fills a local, which is copied out
        // afterwards.
        Controller started = null;
        var phone = new TestPhone(s => started = TestPhone.StartController(s, device));
        controller = started;
        phone.StartToDeviceList();
        phone.Send("answer Allow");
        phone.Send("tap NAV-900:5834R00123");
        phone.Send("answer Allow");
        Assert.Contains("== APConfigPage", phone.Send("tap Autopilot"));
        return phone;
    }

    private static TestPhone OpenAutocal(out Controller controller, double seconds, Action<DeviceSettings> device = null)
    {
        // The caller's own setup runs after AutocalSeconds is set, so it can add more settings or
        // change that one. A run of 30 seconds stays in progress for the whole test, while 1.5
        // seconds lets it finish within one Until.
        var phone = Open(out controller, d => { d.AutocalSeconds = seconds; device?.Invoke(d); });
        // Calibrate shows an instruction alert first, and only the OK opens the page.
        Assert.Contains("-- alert: Auto calibration instructions --", phone.Send("tap Calibrate"));
        Assert.Contains("== AutocalPage", phone.Send("answer OK"));
        return phone;
    }

    [Fact]
    public void GetShowsTheControllersValue()
    {
        using var phone = Open(out var controller);
        using var _ = controller;
        string screen = phone.Send("type name vbl");
        Assert.Contains(": [2.7]  #value", screen);
        Assert.Contains("Value received", screen);
    }

    [Fact]
    public void SetChangesTheValueAndALaterGetShowsIt()
    {
        using var phone = Open(out var controller);
        using var _ = controller;
        phone.Send("type name vbl");
        Assert.Contains("Value set", phone.Send("type value 3.1"));
        // Tap reads the controller's own value, which proves the set reached it. Reading vwi (2.5)
        // in between makes the later 3.1 for vbl a fresh reply rather than text left in the field.
        Assert.Equal("3.1", controller.Tap("vbl"));
        Assert.Contains(": [2.5]  #value", phone.Send("type name vwi"));
        Assert.Contains(": [3.1]  #value", phone.Send("type name vbl"));
    }

    [Fact]
    public void ErrorRepliesFillTheValueWithoutASnackbarAndAnEmptyNameIsRefused()
    {
        using var phone = Open(out var controller);
        using var _ = controller;
        // An unknown name comes back as ERROR in the value field and shows no "Value received"
        // snackbar.
        string screen = phone.Send("type name nosuch");
        Assert.Contains(": [ERROR]  #value", screen);
        Assert.DoesNotContain("Value received", screen);
        phone.Send("type name HWType");
        screen = phone.Send("type value 9");
        Assert.Contains(": [ERROR]  #value", screen);
        Assert.DoesNotContain("Value set", screen);
        // The refused set leaves the controller's HWType at 3.
        Assert.Equal("3", controller.Tap("HWType"));
        // An empty name is refused with a toast.
        phone.Send("type name");
        Assert.Contains("toast: Enter a parameter name.", phone.Send("tap get"));
    }

    /// <summary>Setup files of one part chunk, exactly two chunks and two chunks plus one byte.</summary>
    [Theory]
    [InlineData(1)]
    [InlineData(438)]
    [InlineData(439)]
    public void DownloadWritesTheControllersSetupFileToTheChosenPath(int digits)
    {
        // The value's length sets how big the file is, so that the download splits into one chunk,
        // exactly two chunks, or two chunks plus one byte.
        string value = new string('7', digits);
        using var phone = Open(out var controller, d => d.Taps = new() { ["vms"] = "Rig", ["vbl"] = value });
        using var _ = controller;
        // The suggested file name starts with the controller's vms value.
        Assert.Contains("-- file chooser: Save as Rig - ", phone.Until("tap download", "-- file chooser"));
        string path = Path.Combine(phone.DataFolder, "setup.cfg");
        Assert.Contains("File downloaded", phone.Until("answer Open " + path, "File downloaded"));
        // Line endings and the trailing newline are normalized, so only the content is compared.
        Assert.Equal("vms: Rig\nvbl: " + value + "\nendc", File.ReadAllText(path).ReplaceLineEndings("\n").Trim());
    }

    /// <summary>Files of exactly one chunk and of two chunks plus one byte.</summary>
    [Theory]
    [InlineData(228)]
    [InlineData(457)]
    public void UploadDeliversTheVdbFileAndTheControllerReportsItsVms(int size)
    {
        using var phone = Open(out var controller);
        using var _ = controller;
        string head = "vms: \"Test Rig\"\nvbl: ", tail = "\nendc";
        // The head is 21 characters and the tail 5, so the filler makes the file exactly size
        // characters; for example, 228 gives 202 threes.
        string content = head + new string('3', size - head.Length - tail.Length) + tail;
        string path = Path.Combine(phone.DataFolder, "rig.vdb");
        File.WriteAllText(path, content);
        Assert.Contains("-- file chooser: Open", phone.Send("tap uploadVdb"));
        phone.Send("answer Open " + path);
        Assert.Equal(content, controller.ReceivedVdb);
        // The controller reports the name without its quotes, but the value read back through the
        // app keeps them.
        Assert.Equal("Test Rig", controller.ActiveVdbName);
        Assert.Contains(": [\"Test Rig\"]  #value", phone.Send("type name vms"));
    }

    [Theory]
    [InlineData("vbl: 1\nendc\n")]
    [InlineData("vms: \"Test Rig\"\nvbl: 1\n")]
    public void UploadRefusesAFileWithoutEndcOrVms(string content)
    {
        using var phone = Open(out var controller);
        using var _ = controller;
        string path = Path.Combine(phone.DataFolder, "bad.vdb");
        File.WriteAllText(path, content);
        phone.Send("tap uploadVdb");
        string screen = phone.Until("answer Open " + path, "-- alert: Error --");
        Assert.Contains("-- alert: Error --", screen);
        Assert.Contains("The VDB file could not be uploaded.", screen);
        Assert.Null(controller.ReceivedVdb);
    }

    [Fact]
    public void EngageShowsReadingsAndProgressDisengageHoldsItBackIsRefusedAndStartOverResets()
    {
        using var phone = OpenAutocal(out var controller, 30);
        using var _ = controller;
        // The regex matches 1% to 99% only, so the wait ends once the run has made some progress
        // without finishing. While a run is in progress the controller's state is 3.
        string screen = phone.Until("tap Engage", @"progress [1-9]\d?%");
        Assert.Equal("3", controller.AutocalState);
        Assert.Contains("3.00  #DesiredSpeed", screen);
        Assert.Contains("Running  #Status", screen);
        Assert.Matches(@"(Left|Right)  #TurnDirection", screen);
        Assert.Matches(@"progress [1-9]\d?%", screen);
        Assert.Contains("[Disengage]", screen);

        // Both the system back and the page's back icon are blocked with the same alert while a
        // run is engaged.
        screen = phone.Send("back");
        Assert.Contains("Disengage the auto calibration before leaving this page.", screen);
        phone.Send("answer OK");
        Assert.Contains("Disengage the auto calibration before leaving this page.", phone.Send("tap BackIcon"));
        phone.Send("answer OK");

        Assert.Contains("[Engage]", phone.Send("tap Engage"));
        Assert.Equal("2", controller.AutocalState);
        // After a disengage the state is 2, and the progress must stay the same across a
        // one-second wait.
        int held = controller.AutocalProgress;
        phone.Send("wait 1");
        Assert.Equal(held, controller.AutocalProgress);

        // A reading asked for before the start over may still come back: the bar shows 0% once the next one has.
        screen = phone.Until("tap StartOver", "progress 0%");
        Assert.Equal("0", controller.AutocalState);
        Assert.Equal(0, controller.AutocalProgress);
        Assert.Contains("N/A  #Status", screen);
        Assert.Contains("progress 0%", screen);
    }

    [Fact]
    public void ACompletedRunOpensTheSummaryWithTheControllersItemsAndGrades()
    {
        // Ranks 1 to 5 appear as grades A to E. An item of rank 0 shows no Accuracy line, and its
        // value is shown as 360.0 °. The two slew rates are grouped under one "Maximum slew limit"
        // row.
        using var phone = OpenAutocal(out var controller, 1.5, d => d.AutocalResults =
        [
            new() { Name = "MaxSlewRateLeft (deg/sec)", Value = 24.6, Source = "AutoCal", Rank = 1 },
            new() { Name = "MaxSlewRateRight (deg/sec)", Value = 25.1, Source = "AutoCal", Rank = 2 },
            new() { Name = "BestPGain", Value = 0.85, Source = "AutoCal", Rank = 3 },
            new() { Name = "BestDGain", Value = 0.12, Source = "Default", Rank = 4 },
            new() { Name = "RollOffset (deg)", Value = -0.5, Source = "AutoCal", Rank = 5 },
            new() { Name = "WheelMotorAngPerTurnAvg", Value = 360, Source = "AutoCal", Rank = 0 },
        ]);
        using var _ = controller;
        string screen = phone.Until("tap Engage", "- Maximum slew limit");
        // State 4 marks a completed run, which opens the summary on its own.
        Assert.Equal("4", controller.AutocalState);
        Assert.Contains("== SummaryData: Summary data ==", screen);
        Assert.Contains("- Maximum slew limit | Left: 24.6 °/s\nAccuracy: A\nSource: AutoCal | Right: 25.1 °/s\nAccuracy: B", screen);
        Assert.Contains("Estimate: 0.85\nAccuracy: C | Source: AutoCal", screen);
        Assert.Contains("Estimate: 0.12\nAccuracy: D | Source: Default", screen);
        Assert.Contains("Estimate: -0.5\nAccuracy: E | Source: AutoCal", screen);
        Assert.Contains("Estimate: 360.0 ° | Source: AutoCal", screen);
        Assert.DoesNotContain("(busy)", screen);
    }

    [Fact]
    public void ACompletedRunWithNoSummaryItemsOpensAnEmptySummary()
    {
        using var phone = OpenAutocal(out var controller, 1.5, d => d.AutocalResults = []);
        using var _ = controller;
        // The lookahead waits until the summary heading is shown with no "(busy)" anywhere after
        // it. This way the empty summary is checked only once loading has ended.
        string screen = phone.Until("tap Engage", @"== SummaryData(?![\s\S]*\(busy\))");
        Assert.Contains("== SummaryData: Summary data ==", screen);
        Assert.DoesNotContain("(busy)", screen);
    }

    [Fact]
    public void AManualOverrideEndsTheRunWithTheWarningAndLeavingResetsIt()
    {
        using var phone = OpenAutocal(out var controller, 30);
        using var _ = controller;
        phone.Send("tap Engage");
        phone.Send("wait 1.5");
        // The override comes 1.5 seconds into a 30-second run, so the run is still going when it
        // happens.
        controller.OverrideSteering();
        string screen = phone.Send("wait 1.5");
        Assert.Contains("Manual steering override detected. Auto calibration is paused.", screen);
        Assert.Contains("Auto calibration was disengaged by a manual steering override.", screen);
        Assert.Equal("2", controller.AutocalState);
        // There are two alerts, the pause notice and the disengage warning, and each needs its own
        // OK before Engage shows again.
        phone.Send("answer OK");
        Assert.Contains("[Engage]", phone.Send("answer OK"));
        // This checks the screen from before the alerts were dismissed: an override must not open
        // the summary.
        Assert.DoesNotContain("== SummaryData", screen);

        // Leaving the page resets the controller's auto-calibration state to 0.
        Assert.Contains("== APConfigPage", phone.Send("back"));
        Assert.Equal("0", controller.AutocalState);
    }
}
