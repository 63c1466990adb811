using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;
using DeviceStandIn;

namespace ShifterApp.Tests;

/// <summary>The controller's licences: list, tabs, filter, sort, and installs from a file, a QR image, the camera, the clipboard.</summary>
public class LicenseTests
{
    const string Serial = "5834R00123";
    /// <summary>
    /// A licence code for the test controller's serial; tests make variants with string Replace on
    /// its name, serial or stop time.
    /// </summary>
    const string New = "license://example.com/guidance?serial=" + Serial + "&name=Guidance&category=Pro&version=1&unit=1&start=1704067200000";

    /// <summary>The phone on the controller's licences page (device list, the paired device, its licences row).</summary>
    sealed class Licenses : IDisposable
    {
        public readonly TestPhone Phone;
        public Controller Controller;
        public string Screen;

        public Licenses(Action<DeviceSettings> device = null, string camera = null, Action<JsonObject> phone = null)
        {
            Phone = new TestPhone(s =>
            {
                Controller = TestPhone.StartController(s, device);
                // All four permissions are granted in advance, so no permission prompt comes
                // between the device list, the device and its licences page.
                s["permissions"] = new JsonArray("android.permission.BLUETOOTH_CONNECT", "android.permission.BLUETOOTH_SCAN",
                    "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION");
                if (camera != null) s["camera"] = camera;
                phone?.Invoke(s);
            });
            Phone.StartToDeviceList();
            Send("tap NAV-900:" + Serial);
            Screen = Send("tap Licences");
        }

        public string Send(string command) => Screen = Phone.Send(command);

        /// <summary>"+", the source, then what the source asks.</summary>
        public string Install(string source, string answer = null)
        {
            // When answer is null the screen after choosing the source is returned, for sources
            // that ask nothing more or that show a prompt the test answers itself.
            Send("tap AddLicense");
            Send("answer " + source);
            return answer == null ? Screen : Send(answer);
        }

        /// <summary>
        /// An empty string when the controller has no licence file, so DoesNotContain checks still
        /// work.
        /// </summary>
        public string Installed => Encoding.UTF8.GetString(Controller.File(Controller.LicensePath) ?? []);

        public string Write(string name, byte[] content)
        {
            string path = Path.Combine(Phone.DataFolder, name);
            File.WriteAllBytes(path, content);
            return path;
        }

        public void Dispose()
        {
            Phone.Dispose();
            Controller.Stop();
        }
    }

    [Fact]
    public void ListShowsOneCardALicence()
    {
        using var l = new Licenses();
        Assert.Contains("Autosteer  #licenseTitle\nFeature  #licenseType\nStarted \t", l.Screen);
        Assert.Contains("Expires \t NA", l.Screen);
        Assert.DoesNotContain("RTK-Region", l.Screen);
    }

    [Fact]
    public void TabsSplitTheCardsByDatesAndType()
    {
        // The "stop" time makes this variant an expired card, so it shows only under the Expired
        // tab.
        using var l = new Licenses(d => d.Licenses.Add(New.Replace("Guidance", "Old") + "&stop=1704196800000"));
        Assert.DoesNotContain("Old", l.Screen);
        l.Send("tap ExpiredButton");
        Assert.Contains("Old  #licenseTitle", l.Screen);
        Assert.Contains("Expired \tJan 02, 2024", l.Screen);
        Assert.DoesNotContain("Autosteer", l.Screen);
        l.Send("tap RegionButton");
        Assert.Contains("RTK-Region  #licenseTitle", l.Screen);
        Assert.DoesNotContain("Old", l.Screen);
        Assert.DoesNotContain("[A-Z]", l.Screen);
    }

    [Fact]
    public void FilterAndSortReorderTheCards()
    {
        using var l = new Licenses(d => d.Licenses.AddRange([New, New.Replace("Guidance", "Zone")]));
        l.Send("tap FilterBtn");
        l.Send("toggle Pro");
        l.Send("back");
        Assert.Contains("[Licence types Pro]", l.Screen);
        Assert.DoesNotContain("Autosteer", l.Screen);
        l.Send("tap SortBtn");
        l.Send("pick LicenseSortListView Z-A");
        Assert.Contains("[Sort by Z-A]", l.Screen);
        // After sorting Z-A, "Zone" comes above "Guidance" on the screen text.
        Assert.True(l.Screen.IndexOf("Zone") < l.Screen.IndexOf("Guidance"));
    }

    [Fact]
    public void InstallFromAFile()
    {
        using var l = new Licenses();
        string file = l.Write("licence.json", Json(Serial, New));
        AssertInstalled(l, l.Install("Install from file", "answer " + file));
    }

    [Fact]
    public void InstallFromAQrImageFile()
    {
        using var l = new Licenses();
        string file = l.Write("licence.png", QrPng(New));
        AssertInstalled(l, l.Install("Install QR code from file", "answer " + file));
    }

    [Fact]
    public void InstallFromTheCamera()
    {
        string image = Path.Combine(Directory.CreateTempSubdirectory().FullName, "seen.png");
        File.WriteAllBytes(image, QrPng(New));
        using var l = new Licenses(camera: image);
        Assert.Contains("android.permission.CAMERA", l.Install("Scan QR code"));
        // Allowing the camera starts a scan of the configured image; Until waits for the success
        // message, since it does not appear at once.
        AssertInstalled(l, l.Phone.Until("answer Allow", "Licence installation Success"));
    }

    [Fact]
    public void InstallFromTheClipboard()
    {
        using var l = new Licenses();
        l.Send("clip " + New);
        AssertInstalled(l, l.Install("Paste licence"));
    }

    [Fact]
    public void WithoutAFileChooserTheFileInstallsEnd()
    {
        using var l = new Licenses(phone: s => s["documents"] = false);
        Assert.Contains("toast: This operation is not supported on this phone.", l.Install("Install from file"));
        l.Install("Install QR code from file");
        string log = File.ReadAllText(Directory.GetFiles(Path.Combine(l.Phone.DataFolder, "files/ToolBoxPlus/logs")).Single());
        // Without a file chooser, both file sources write the same line to the one log file, so it
        // appears exactly twice.
        Assert.Equal(2, log.Split('\n').Count(line => line.Contains("Error occured in file selection")));
    }

    static void AssertInstalled(Licenses l, string screen)
    {
        Assert.Contains("Licence installation Success", screen);
        Assert.Contains("Guidance  #licenseTitle\nPro  #licenseType", l.Send("show"));
        Assert.Contains(New, l.Installed);
        // After a good install the card is listed, the code is in the controller's licence file,
        // and the temporary upload file no longer exists on the controller.
        Assert.Null(l.Controller.File(@"A:\Passcode\Inbox\tb_plus_temp_license.json"));
    }

    [Fact]
    public void AnArrayOfCodesInstallsEach()
    {
        using var l = new Licenses();
        l.Send($"clip [\"{New}\",\"{New.Replace("Guidance", "Zone")}\"]");
        l.Install("Paste licence");
        Assert.Contains("Zone  #licenseTitle", l.Send("show"));
        Assert.Contains("Guidance  #licenseTitle", l.Screen);
    }

    [Fact]
    public void NoLicenceFileShowsNoCards()
    {
        using var l = new Licenses(d => d.Licenses.Clear());
        Assert.Contains("No results", l.Screen);
        Assert.DoesNotContain("#licenseTitle", l.Screen);
    }

    [Fact]
    public void InvalidDataIsRefusedWithItsMessage()
    {
        using var l = new Licenses();
        // Refused in turn: plain text, an object with "sn" but no "codeList", and JSON cut short.
        foreach (var text in new[] { "hello", $"{{\"sn\":\"{Serial}\"}}", "{\"sn\":" })
        {
            l.Send("clip " + text);
            Assert.Contains("toast: The clipboard holds no valid licence.", l.Install("Paste licence"));
        }
        l.Install("Install from file", "answer " + l.Write("notes.json", Encoding.UTF8.GetBytes("[\"" + New + "\"]")));
        Assert.Contains("The licence file format is not valid.", l.Screen);
        l.Send("answer OK");
        // A PNG cut to its first 8 bytes, which is the signature alone, is refused as an invalid
        // file.
        l.Install("Install QR code from file", "answer " + l.Write("blank.png", QrPng(New)[..8]));
        Assert.Contains("Choose a valid licence file.", l.Screen);
        Assert.DoesNotContain("Guidance", l.Installed);
    }

    [Fact]
    public void ALicenceForAnotherSerialIsNotUploaded()
    {
        using var l = new Licenses();
        l.Send("clip " + New.Replace(Serial, "5834R00999"));
        Assert.Contains("Licence installation Failed", l.Install("Paste licence"));
        Assert.DoesNotContain("5834R00999", l.Installed);
        // With a code for another serial, the upload file path never appears on the controller.
        Assert.DoesNotContain(@"A:\Passcode\Inbox\tb_plus_temp_license.json", l.Controller.FilePaths);
    }

    [Fact]
    public void AnInstallTheControllerRefusesShowsFailed()
    {
        using var l = new Licenses();
        // The wrapper's sn has a leading space while the code holds the right serial; per the test
        // name the controller refuses this, and no temp file remains.
        l.Send("clip " + Encoding.UTF8.GetString(Json(" " + Serial, New)));
        Assert.Contains("Licence installation Failed", l.Install("Paste licence"));
        Assert.DoesNotContain("Guidance", l.Send("show"));
        Assert.Null(l.Controller.File(@"A:\Passcode\Inbox\tb_plus_temp_license.json"));
    }

    [Fact]
    public void CameraRefusedShowsItsToast()
    {
        using var l = new Licenses();
        l.Install("Scan QR code");
        Assert.Contains("toast: Camera permission is needed to scan a QR code.", l.Send("answer Deny"));
    }

    /// <summary>
    /// Builds {"sn":...,"codeList":[...]} with each code in quotes, joined by commas.
    /// </summary>
    static byte[] Json(string sn, params string[] codes) =>
        Encoding.UTF8.GetBytes($"{{\"sn\":\"{sn}\",\"codeList\":[{string.Join(",", codes.Select(c => $"\"{c}\""))}]}}");

    /// <summary>A grey-scale PNG of the text's QR code, made with ZXing.Net's writer.</summary>
    static byte[] QrPng(string text)
    {
        // The matrix is asked for at 200 by 200; the code after this uses its own Width and
        // Height.
        var m = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 200, 200);
        var rows = new MemoryStream();
        // leaveOpen is true so that disposing the ZLibStream flushes the compressed rows while
        // rows stays readable for the IDAT chunk.
        using (var z = new ZLibStream(rows, CompressionLevel.Optimal, true))
            for (int y = 0; y < m.Height; y++)
            {
                // Each PNG scanline starts with filter type 0 (none), then one byte per pixel: 0
                // for a dark module, 255 for a light one.
                z.WriteByte(0);
                for (int x = 0; x < m.Width; x++) z.WriteByte(m[x, y] ? (byte)0 : (byte)255);
            }
        var png = new MemoryStream();
        // The standard PNG file signature.
        png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
        void Chunk(string type, byte[] data)
        {
            byte[] body = [.. Encoding.ASCII.GetBytes(type), .. data];
            // CRC-32 over the chunk type and data, started at all ones. The mask (uint)-(int)(c &
            // 1) is all ones when the low bit is set and zero otherwise, so the polynomial is
            // XORed only then. The & binds tighter than ^.
            uint c = ~0u;
            foreach (var b in body)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = c >> 1 ^ 0xEDB88320u & (uint)-(int)(c & 1);
            }
            // The length field counts only the data, not the type; the CRC is inverted at the end
            // as PNG requires.
            png.Write(BigEndian(data.Length)); png.Write(body); png.Write(BigEndian((int)~c));
        }
        // The header holds width, height, bit depth 8 and colour type 0 (grey-scale), then
        // compression, filter and interlace all set to 0.
        Chunk("IHDR", [.. BigEndian(m.Width), .. BigEndian(m.Height), 8, 0, 0, 0, 0]);
        Chunk("IDAT", rows.ToArray());
        Chunk("IEND", []);
        return png.ToArray();
    }

    /// <summary>
    /// Most significant byte first, as PNG requires: 200 gives 0, 0, 0, 200.
    /// </summary>
    static byte[] BigEndian(int v) => [(byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v];
}
