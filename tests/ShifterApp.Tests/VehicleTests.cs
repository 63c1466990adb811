namespace ShifterApp.Tests;

/// <summary>Vehicles: the equipment database, the list, the wizard, summary, edit, delete and selecting one onto the controller.</summary>
public sealed class VehicleTests : IDisposable
{
    /// <summary>
    /// Assigned in the phone's settings callback; Dispose releases the phone first, then the
    /// controller.
    /// </summary>
    private DeviceStandIn.Controller controller;
    private readonly TestPhone phone;

    public VehicleTests()
    {
        phone = new TestPhone(s => controller = TestPhone.StartController(s));
    }

    public void Dispose()
    {
        phone.Dispose();
        controller.Dispose();
    }

    /// <summary>Starts, connects to the paired controller and opens the vehicle list.</summary>
    private string OpenVehicleList()
    {
        phone.StartToDeviceList();
        // Permission prompts are answered before and after tapping the controller row.
        Run("answer Allow", "tap NAV-900:5834R00123", "answer Allow");
        return phone.Send("tap Vehicles");
    }

    private string Run(params string[] commands)
    {
        // Stays null when no commands are given.
        string screen = null;
        foreach (string command in commands)
            screen = phone.Send(command);
        return screen;
    }

    /// <summary>Step 1 with a Magnum 340 on a factory steer ready platform, up to the antenna step.</summary>
    private string ToAntennaStep() => Run("tap Add", "tap VehicleType", "answer Tractor - 2WD/4WD-MFWD", "tap MakeLayout", "answer Case IH",
        "tap SeriesLayout", "answer Magnum", "tap ModelLayout", "answer 340", "tap OptionsLayout", "answer Accuguide Ready", "tap Next",
        "tap GuidanceSelection", "answer Autopilot", "tap AutopilotOptionsLayout", "answer Factory steer ready", "tap Next");

    private string CreateVehicle()
    {
        // Keeps the defaults of the antenna and dimension steps and finishes, back on the list.
        ToAntennaStep();
        return Run("tap Next", "tap Next", "tap Finish");
    }

    [Fact]
    public void DatabaseWorkerFillsThePickersOnceAndEndsFinished()
    {
        OpenVehicleList();
        string screen = Run("tap Add", "tap VehicleType");
        // The type picker offers only some types; later checks show make and series depend on the
        // type chosen.
        Assert.Contains("[Combine] [Floater]", screen);
        Assert.DoesNotContain("Drainage", screen);
        screen = Run("answer Tractor - 2WD/4WD-MFWD", "tap MakeLayout");
        Assert.Contains("[Case IH] [John Deere] [New Holland] [Cancel]", screen);
        // The database worker records Finished in the preferences file once it has filled the
        // pickers.
        Assert.Contains("\"Finished\"", File.ReadAllText(Path.Combine(phone.DataFolder, "shared_prefs.json")));
        // Disposing first lets a second phone start on the same data folder.
        phone.Dispose();

        using var again = new TestPhone(dataFolder: phone.DataFolder);
        again.Start();
        again.Send("wait 1");
        string log = File.ReadAllText(Directory.GetFiles(Path.Combine(phone.DataFolder, "files/ToolBoxPlus/logs")).Single());
        // The restarted phone must not run the worker again: the single log file holds exactly one
        // Dowork line.
        Assert.Single(log.Split('\n'), line => line.Contains("Dowork called"));
    }

    /// <summary>An existing database older than the app's (3) whose upgrade script is not in the package.</summary>
    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    public void AnUpgradeThatFailsLeavesTheDatabaseAtItsVersion(int version)
    {
        // A file holding only a user_version makes the app see an existing database below its own
        // version.
        string path = Path.Combine(Directory.CreateDirectory(Path.Combine(phone.DataFolder, "files/ToolBoxPlus/Database")).FullName, "equipment.db");
        using (var db = new SQLite.SQLiteConnection(path))
            db.Execute("PRAGMA user_version = " + version);
        // The app must still reach the device list when the upgrade fails.
        Assert.Contains("== DeviceListPage", phone.StartToDeviceList());
        phone.Send("wait 0.5");
        using (var db = new SQLite.SQLiteConnection(path))
            Assert.Equal(version, db.ExecuteScalar<int>("PRAGMA user_version"));
    }

    [Fact]
    public void ListStartsEmptyAndTheWizardAddsTheVehicle()
    {
        // No list row lines yet.
        Assert.DoesNotContain("\n- ", OpenVehicleList());
        // The antenna step opens with a 1.1 m default from the chosen model.
        Assert.Contains("[Rear axle to antenna(3) 1.1 m]", ToAntennaStep());

        Assert.Contains("? dialog does not take OK x", Run("tap AntennaHeight", "answer OK x"));
        string screen = phone.Send("answer OK 25");
        Assert.Contains("? dialog does not take OK 25", screen);
        // 25 is refused as well, and the dialog offers no OK button.
        Assert.DoesNotContain("[OK]", screen);
        screen = Run("answer Cancel", "tap AntennaHeight", "answer OK 3.3", "tap AntennaLeftRightOffset", "answer Left", "answer OK 0.25",
            "tap AxleToAntenna", "answer OK 1.5", "tap Next", "tap Wheelbase", "answer OK 3.1", "tap Width", "answer OK 2.7");
        Assert.Contains("[Wheelbase (6) 3.1 m]", screen);
        // Back returns to the antenna step with the height entered there kept.
        Assert.Contains("[Antenna height 3.3 m]", phone.Send("tap Back"));
        Assert.Contains("== VehicleListPage", Run("tap Next", "tap Next", "tap Finish"));
        Assert.Contains("- Case IH Magnum 340", phone.Send("show"));
    }

    [Fact]
    public void SummaryShowsTheValuesAndEditChangesOne()
    {
        OpenVehicleList();
        CreateVehicle();
        string screen = Run("tap Case IH Magnum 340", "tap VehicleSummary");
        Assert.Contains("== VehicleSummaryPage", screen);
        Assert.Contains("Case IH Magnum 340  #VehicleName", screen);
        Assert.Contains("3.1  #AntennaHeight", screen);
        // The defaults give an antenna height of 3.1 and a wheelbase of 2.95.
        Assert.Contains("2.95  #Wheelbase", screen);

        // Edit walks all four Next steps to Finish, changing only the name.
        screen = Run("tap Edit", "tap NameLayout", "answer OK My Magnum", "tap Next", "tap Next", "tap Next", "tap Next", "tap Finish");
        // Finish returns to the summary, which shows what was saved.
        Assert.Contains("My Magnum  #VehicleName", screen);
        screen = phone.Send("tap CancelBtn");
        Assert.Contains("- My Magnum", screen);
        // Cancel leaves the summary; the list shows the new name in place of the old.
        Assert.DoesNotContain("Case IH Magnum 340", screen);
    }

    [Fact]
    public void DeleteAsksFirstThenRemovesTheVehicle()
    {
        OpenVehicleList();
        CreateVehicle();
        string screen = Run("tap Case IH Magnum 340", "tap VehicleSummary", "tap Delete");
        Assert.Contains("Delete this vehicle?", screen);
        // No keeps the vehicle and stays on the summary.
        Assert.Contains("== VehicleSummaryPage", phone.Send("answer No"));

        screen = Run("tap Delete", "answer Yes");
        Assert.Contains("== VehicleListPage", screen);
        Assert.Contains("Vehicle deleted", screen);
        Assert.DoesNotContain("Case IH Magnum 340", screen);
    }

    [Fact]
    public void SelectUploadsTheVdbSetsTheTapsAndMarksTheVehicle()
    {
        OpenVehicleList();
        CreateVehicle();
        Run("tap Case IH Magnum 340", "tap SelectVehicle");
        // TAP values come back as invariant-culture strings.
        double Tap(string name) => double.Parse(controller.Tap(name), System.Globalization.CultureInfo.InvariantCulture);
        // The app sets the TAPs once the controller reports the VDB switched: wait for the height, among the last set.
        Assert.True(SpinWait.SpinUntil(() => Math.Round(Tap("alz"), 3) == -3.1, 5000));
        Assert.Contains("vms:\"Magnum 340\"\nvbl:2.95", controller.ReceivedVdb);
        Assert.Equal("Magnum 340", controller.ActiveVdbName);
        // Wheelbase and width are sent as given, the antenna height negated, the axle-to-antenna
        // distance as 1.1 and iay as zero.
        Assert.Equal(2.95, Tap("vbl"), 3);
        Assert.Equal(2.6, Tap("vwi"), 3);
        Assert.Equal(-3.1, Tap("alz"), 3);
        Assert.Equal(1.1, Tap("alx"), 3);
        Assert.Equal(0, Tap("iay"));

        phone.Send("back");
        // The list marks the selected vehicle with a check mark.
        Assert.Contains("- Case IH Magnum 340 | ✓", phone.Send("tap Vehicles"));
    }

    [Fact]
    public void PicksCascadeAndAModelWithoutAutopilotIsRefused()
    {
        OpenVehicleList();
        string screen = Run("tap Add", "tap VehicleType", "answer Combine", "tap MakeLayout");
        Assert.Contains("[Case IH] [Cancel]", screen);
        screen = Run("answer Case IH", "tap SeriesLayout", "answer Axial-Flow", "tap VehicleType", "answer Tractor - 2WD/4WD-MFWD");
        Assert.Contains("[Make]  #MakeLayout", screen);
        // Changing the type after make and series resets both to their placeholders.
        Assert.Contains("[Series]  #SeriesLayout", screen);

        screen = Run("tap MakeLayout", "answer New Holland", "tap SeriesLayout", "answer T7", "tap ModelLayout", "answer 315",
            "tap OptionsLayout", "answer Base Model", "tap Next");
        Assert.Contains("Select a vehicle that supports autopilot.", screen);
        // After OK the wizard stays on step 1 with the name it generated.
        Assert.Contains("[Vehicle name New Holland T7 315]", phone.Send("answer OK"));
    }

    [Fact]
    public void SecondVehicleOfAModelGetsANumberedName()
    {
        OpenVehicleList();
        CreateVehicle();
        // A model already saved gets _1 added to the new vehicle's name.
        Assert.Contains("[Vehicle name Case IH Magnum 340_1]", Run("tap Add", "tap VehicleType", "answer Tractor - 2WD/4WD-MFWD",
            "tap MakeLayout", "answer Case IH", "tap SeriesLayout", "answer Magnum", "tap ModelLayout", "answer 340", "tap OptionsLayout",
            "answer Accuguide Ready"));
    }

    [Fact]
    public void BackAsksToQuitTheWizard()
    {
        OpenVehicleList();
        string screen = Run("tap Add", "back");
        Assert.Contains("Quit the vehicle setup? Your entries will be lost.", screen);
        // Cancel on the quit prompt keeps the wizard open.
        Assert.Contains("== VehicleCreationPage", phone.Send("answer Cancel"));

        Run("tap BackIcon");
        // The back icon leads to a prompt that OK confirms, leaving for the list.
        Assert.Contains("== VehicleListPage", phone.Send("answer OK"));
    }
}
