/*
 * These tests run the phone from a cold start: the storage permission, the terms page, and the
 * device list. A second TestPhone on the same data folder shows what the first one left stored.
 * The last test also checks the About page and that mailing the log writes a message and the log
 * file to the outbox.
 */
namespace ShifterApp.Tests;

/// <summary>The start: storage permission, the terms, the landing menu and About.</summary>
public class StartTests
{
    [Fact]
    public void FirstStartAsksForStorageThenTermsThenOpensTheDeviceList()
    {
        using var phone = new TestPhone();
        // The first screen already shows the storage permission prompt over the launch page.
        string screen = phone.Start();
        Assert.Contains("== LaunchPage", screen);
        Assert.Contains("-- permission:", screen);

        screen = phone.Send("answer Allow");
        Assert.Contains("== EULAPage", screen);

        screen = phone.Send("tap Agree");
        Assert.Contains("== DeviceListPage: Devices ==", screen);
    }

    [Fact]
    public void SecondStartGoesPastTheTerms()
    {
        string dataFolder;
        using (var first = new TestPhone())
        {
            first.StartToDeviceList();
            dataFolder = first.DataFolder;
        }

        // The second phone reuses the first's data folder, where the agreement was stored, so it
        // skips the terms.
        using var second = new TestPhone(dataFolder: dataFolder);
        Assert.Contains("== DeviceListPage: Devices ==", second.Start());
    }

    [Fact]
    public void StorageRefusedAgainShowsTheToastAndTheSettingsScreen()
    {
        using var phone = new TestPhone();
        phone.Start();
        string screen = phone.Send("answer Deny");
        Assert.Contains("-- permission:", screen);

        // A second denial, after the prompt came back, gives the toast and the app's settings
        // screen instead of the terms.
        screen = phone.Send("answer Deny");
        Assert.Contains("toast: Storage permission is denied", screen);
        Assert.Contains("APPLICATION_DETAILS_SETTINGS", screen);
        Assert.DoesNotContain("EULAPage", screen);
    }

    [Fact]
    public void TermsNotAgreedAreAskedAgainAtTheNextStart()
    {
        string dataFolder;
        using (var first = new TestPhone())
        {
            first.Start();
            first.Send("answer Allow");
            dataFolder = first.DataFolder;
        }

        // The first phone allowed storage but never agreed, so the terms show again.
        using var second = new TestPhone(dataFolder: dataFolder);
        Assert.Contains("== EULAPage", second.Start());
    }

    [Fact]
    public void AboutShowsTheVersionAndMailsTheLog()
    {
        using var phone = new TestPhone();
        phone.StartToDeviceList();
        phone.Send("menu");
        string screen = phone.Send("tap About");
        Assert.Contains("== AboutPage: About ==", screen);
        Assert.Contains("1.0.1", screen);

        screen = phone.Send("tap EmailLog");
        Assert.Contains("-- alert", screen);
        phone.Send("answer OK");

        // Each mail is one folder in "outbox"; exactly one holds message.txt and a file ending
        // "_logs.txt".
        string mail = Directory.GetDirectories(Path.Combine(phone.DataFolder, "outbox")).Single();
        Assert.True(File.Exists(Path.Combine(mail, "message.txt")));
        Assert.Contains(Directory.GetFiles(mail), file => file.EndsWith("_logs.txt"));
    }
}
