// The stand-in controller (stubs/Device): its state and the answer to each TSIP request the app
// sends. Every answer is computed from what the controller holds and what it was sent.
using System.Buffers.Binary;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DeviceStandIn;

public sealed partial class Controller
{
    public const string LicensePath = "A:\\Passcode\\license.json";
    const int Chunk = 228;
    static readonly string[] Menu = { "System Info", "Vehicle", "Auto Cal" };
    static readonly HashSet<string> Computed = new(StringComparer.OrdinalIgnoreCase)
    { "acdcs", "acdpc", "acdss", "acdsntd", "ROSystemState", "ROMeasSteeringAngleScaled", "acdnsud", "acdsudne", "acdsudn", "acdsudesn", "acdsudev", "acdsudear", "acdsudetm" };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    readonly object gate = new();
    readonly DeviceSettings s;
    readonly Dictionary<string, string> taps = new(StringComparer.OrdinalIgnoreCase);
    readonly HashSet<string> identity = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, byte[]> files = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<long, (string Path, MemoryStream Data, bool Upload)> handles = new();
    long nextHandle = 1;
    int[] fw;
    byte[]? setupFile;
    MemoryStream? upload;
    int lastChunk = -1;
    string? receivedVdb;
    bool rdiOn, menuOpen;
    int menuIndex;
    bool acRunning, acDone;
    double acSeconds;
    DateTime acLast = DateTime.UtcNow, acDoneAt;
    string acCommand = "0";
    int summaryId = -1, estimateId;
    byte warning;

    public Controller(DeviceSettings settings)
    {
        s = settings;
        fw = Numbers(s.FirmwareVersion, 4);
        foreach (var kv in s.Taps) taps[kv.Key] = kv.Value;
        int[] ap = Numbers(s.ApVersion, 4), mon = Numbers(s.MonitorVersion, 2), imu = Numbers(s.ImuVersion, 2);
        Identity("HWType", s.HardwareType);
        Identity("OptionsSerialNum", "\"" + s.SerialNumber + "\"");
        Identity("AppVerBuildNumber", ap[2]);
        Identity("AppVerBuildType", ap[3]);
        Identity("AppVerCVMonth", s.ApDate.Month);
        Identity("AppVerCVDay", s.ApDate.Day);
        Identity("AppVerCVYear", s.ApDate.Year);
        Identity("AppVerExpireGPSWeek", s.ApExpireGpsWeek);
        Identity("MonVerCVMajor", mon[0]);
        Identity("MonVerCVMinor", mon[1]);
        Identity("MonVerCVMonth", s.MonitorDate.Month);
        Identity("MonVerCVDay", s.MonitorDate.Day);
        Identity("MonVerCVYear", s.MonitorDate.Year);
        Identity("ROHarpFWVerMajor", imu[0]);
        Identity("ROHarpFWVerMinor", imu[1]);
        Identity("ROHarpFWVerMonth", s.ImuDate.Month);
        Identity("ROHarpFWVerDay", s.ImuDate.Day);
        Identity("ROHarpFWVerYear", s.ImuDate.Year);
        if (s.Licenses.Count > 0) files[LicensePath] = LicenseFile(s.Licenses);
    }

    void Identity(string name, object value)
    {
        taps[name] = Convert.ToString(value, Inv)!;
        identity.Add(name);
    }

    static int[] Numbers(string text, int count)
    {
        var n = new int[count];
        var parts = text.Split('.');
        for (int i = 0; i < count && i < parts.Length; i++) n[i] = int.Parse(parts[i], Inv);
        return n;
    }

    // ---- state tests can read ----

    public string HardwareModel => s.HardwareModel;
    public string SerialNumber => s.SerialNumber;
    /// <summary>The firmware version as the app shows it: M.mmm.bbb.T.</summary>
    public string FirmwareVersion { get { lock (gate) return $"{fw[0]}.{fw[1]:D3}.{fw[2]:D3}.{fw[3]}"; } }
    public string? Tap(string name) { lock (gate) { Tick(); return Get(name); } }
    /// <summary>Sets a TAP as the controller itself would (read-only ones too, e.g. ROSpeed).</summary>
    public void SetTap(string name, string value) { lock (gate) taps[Canon(name)] = value; }
    public byte[]? File(string path) { lock (gate) return files.TryGetValue(path, out var f) ? (byte[])f.Clone() : null; }
    public IReadOnlyList<string> FilePaths { get { lock (gate) return files.Keys.ToList(); } }
    public bool RdiOn { get { lock (gate) return rdiOn; } }
    public string[] Screen { get { lock (gate) { Tick(); return ScreenLines(); } } }
    /// <summary>0 not started, 2 paused, 3 running, 4 done (the app's AUTO_CAL_* states).</summary>
    public string AutocalState { get { lock (gate) { Tick(); return AcState(); } } }
    public int AutocalProgress { get { lock (gate) { Tick(); return AcProgress(); } } }
    /// <summary>Text of the last VDB/CFG file received, once complete.</summary>
    public string? ReceivedVdb { get { lock (gate) return receivedVdb; } }
    public string ActiveVdbName { get { lock (gate) return VdbName(); } }

    /// <summary>The driver turns the wheel: auto-calibration pauses and the next heartbeat reply
    /// carries warning state 8 (manual override).</summary>
    public void OverrideSteering()
    {
        lock (gate) { Tick(); acRunning = false; warning = 8; }
    }

    /// <summary>A firmware image arrived over the Bluetooth share. The header's product name (bytes
    /// 20-27) must be this controller's; the little-endian int at 84 sets the version.</summary>
    public bool ReceiveFirmware(byte[] image)
    {
        if (image.Length < 88) return false;
        int end = Array.IndexOf(image, (byte)0, 20, 8);
        if (Encoding.ASCII.GetString(image, 20, (end < 0 ? 28 : end) - 20) != s.ImageProduct) return false;
        int v = BinaryPrimitives.ReadInt32LittleEndian(image.AsSpan(84));
        lock (gate) fw = new[] { (v >> 24) & 0xFF, (v >> 16) & 0xFF, (v >> 6) & 0x3FF, (v & 0x3F) % 10 };
        Log?.Invoke("firmware image taken: " + FirmwareVersion);
        return true;
    }

    // ---- requests ----

    /// <summary>The reply frames (bodies, unframed) to one request; none for what expects none.</summary>
    List<byte[]> Handle(byte[] p)
    {
        lock (gate)
        {
            Tick();
            if (p[0] == 0x1F) return new() { Version() };
            if (p.Length < 4 || p[0] == 0xBE && !s.Autopilot) return new();
            if (p[0] == 0x8E && p[1] == 0x8C) return RemoteDisplay(p);
            int page = p[2], cmd = p[3];
            byte[]? r = (p[0], p[1]) switch
            {
                (0x8E, 0xA6) when page == 0x26 => ProductInfo(p),
                (0x8E, 0xA6) when page == 0x08 => ManufacturingInfo(p),
                (0x8E, 0x93) when page == 0x15 => FileRequest(p),
                (0x8E, 0xA9) when page == 0x01 && cmd == 0x05 => Install(p),
                (0xBE, 0x40) when page == 0 && cmd == 0 => DeviceInfo(p),
                (0xBE, 0x40) when page == 0x14 => TapRequest(p),
                (0xBE, 0x41) => FileTransfer(p),
                (0xBE, 0x46) => VdbCommand(p),
                (0xBE, 0x4C) when page == 1 && cmd == 0 => HeartBeat(p),
                _ => null
            };
            return r == null ? new() : new() { r };
        }
    }

    static List<byte> Head(byte[] p, int n)
    {
        var b = new List<byte> { (byte)(p[0] + 1) };
        for (int i = 1; i < n; i++) b.Add(p[i]);
        return b;
    }

    /// <summary>Appends the 16-bit sum of every byte after the ID, big-endian.</summary>
    static byte[] Sum(List<byte> b)
    {
        int sum = 0;
        for (int i = 1; i < b.Count; i++) sum += b[i];
        b.Add((byte)(sum >> 8));
        b.Add((byte)sum);
        return b.ToArray();
    }

    /// <summary>Autopilot replies carry a length byte (bytes after the ID) before the sum.</summary>
    static byte[] WithLength(List<byte> b)
    {
        b.Add((byte)(b.Count - 1));
        return Sum(b);
    }

    static void Text(List<byte> b, string text, int width)
    {
        var bytes = Encoding.ASCII.GetBytes(text);
        for (int i = 0; i < width; i++) b.Add(i < bytes.Length ? bytes[i] : (byte)0);
    }

    static void Pad(List<byte> b, int count) { while (b.Count < count) b.Add(0); }
    static void Short(List<byte> b, int v) { b.Add((byte)(v >> 8)); b.Add((byte)v); }
    static void Int(List<byte> b, long v) { Short(b, (int)(v >> 16)); Short(b, (int)v); }
    static long Int(byte[] p, int i) => p.Length < i + 4 ? -1 : BinaryPrimitives.ReadUInt32BigEndian(p.AsSpan(i));

    static string CString(byte[] p, int from)
    {
        int end = Array.IndexOf(p, (byte)0, from);
        return Encoding.ASCII.GetString(p, from, (end < 0 ? p.Length - 2 : end) - from);
    }

    byte[] Version()
    {
        var b = new List<byte> { 0x45 };
        for (int part = 0; part < 2; part++)
        {
            b.Add((byte)fw[0]); b.Add((byte)fw[1]);
            b.Add((byte)s.FirmwareDate.Month); b.Add((byte)s.FirmwareDate.Day); b.Add((byte)(s.FirmwareDate.Year % 100));
        }
        return Sum(b);
    }

    byte[] ProductInfo(byte[] p)
    {
        var b = Head(p, 3);
        Pad(b, 23);
        Text(b, s.HardwareModel, 18);
        Pad(b, 107);
        return Sum(b);
    }

    byte[] ManufacturingInfo(byte[] p)
    {
        var b = Head(p, 3);
        b.Add(0);
        Text(b, s.SerialNumber, 16);
        Pad(b, 24);
        b.Add((byte)s.ManufactureDate.Day); b.Add((byte)s.ManufactureDate.Month); b.Add((byte)(s.ManufactureDate.Year % 100));
        b.Add(0);
        b.Add((byte)fw[0]); b.Add((byte)fw[1]); Short(b, fw[2]); b.Add((byte)fw[3]);
        return Sum(b);
    }

    byte[] DeviceInfo(byte[] p)
    {
        int[] ap = Numbers(s.ApVersion, 4);
        var b = Head(p, 4);
        Short(b, ap[0] * 100 + ap[1]);
        Short(b, s.ApDate.Year - 1900);
        b.Add((byte)s.ApDate.Month); b.Add((byte)s.ApDate.Day);
        b.Add((byte)DateTime.DaysInMonth(s.ApDate.Year, s.ApDate.Month));
        b.Add((byte)ap[3]);
        Pad(b, 24);
        Text(b, s.SerialNumber, 8);
        Pad(b, 40);
        Int(b, s.ApExpireGpsWeek);
        Pad(b, 88);
        return WithLength(b);
    }

    // ---- TAPs: "name" to read, "name: value" to store; the reply is "name:value" ----

    byte[] TapRequest(byte[] p)
    {
        string text = Encoding.ASCII.GetString(p, 4, Math.Max(0, p.Length - 7));
        bool store = p[3] == 1;
        int colon = text.IndexOf(':');
        string name = (store && colon >= 0 ? text[..colon] : text).Trim();
        string? value = store ? (colon < 0 ? null : Set(name, text[(colon + 1)..].Trim())) : Get(name);
        var b = Head(p, 4);
        b.AddRange(Encoding.ASCII.GetBytes(Canon(name) + ":" + (value ?? "ERROR")));
        return WithLength(b);
    }

    string Canon(string name) => taps.Keys.FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? name;

    bool ReadOnly(string name) => identity.Contains(name) || Computed.Contains(name) || name.StartsWith("RO", StringComparison.Ordinal);

    string? Get(string name)
    {
        SummaryItem? item = acDone && summaryId >= 0 && summaryId < s.AutocalResults.Count && estimateId == 0 ? s.AutocalResults[summaryId] : null;
        int progress = AcProgress();
        return name.ToLowerInvariant() switch
        {
            "acdcmd" => acCommand,
            "acdcs" => AcState(),
            "acdpc" => progress.ToString(Inv),
            "acdss" => acDone ? "Done" : acRunning ? "Running" : acSeconds > 0 ? "Paused" : "Idle",
            "rosystemstate" => acRunning ? "1" : "0",
            // While engaged the measured speed wavers around the speed the driver holds (ROSpeed).
            "rospeed" when acRunning && double.TryParse(taps.GetValueOrDefault("ROSpeed"), NumberStyles.Float, Inv, out var speed) => (speed + (progress % 3 - 1) * 0.05).ToString("F2", Inv),
            "acdsntd" => progress / 10 % 2 == 0 ? "Left" : "Right",
            "romeassteeringanglescaled" => (acRunning ? (progress / 10 % 2 == 0 ? -1 : 1) * (5 + progress % 10 * 3.0) : 0).ToString("F1", Inv),
            "acdnsud" => (acDone ? s.AutocalResults.Count : 0).ToString(Inv),
            "acdsudaid" => summaryId.ToString(Inv),
            "acdsudeaid" => estimateId.ToString(Inv),
            "acdsudne" => item == null ? "0" : "1",
            "acdsudn" => item == null ? null : "\"" + item.Name + "\"",
            "acdsudesn" => item?.Source,
            "acdsudev" => item?.Value.ToString("0.0##", Inv),
            "acdsudear" => item?.Rank.ToString(Inv),
            "acdsudetm" => item == null ? null : new DateTimeOffset(acDoneAt).ToUnixTimeSeconds().ToString(Inv),
            _ => taps.TryGetValue(name, out var v) ? v : null
        };
    }

    string? Set(string name, string value)
    {
        if (value.Length == 0 || value.Contains(':')) return null;
        switch (name.ToLowerInvariant())
        {
            case "acdcmd": return AutocalCommand(value) ? acCommand = value : null;
            case "acdsudaid": return int.TryParse(value, Inv, out summaryId) ? Get(name) : null;
            case "acdsudeaid": return int.TryParse(value, Inv, out estimateId) ? Get(name) : null;
        }
        if (ReadOnly(name) || !taps.ContainsKey(name)) return null;
        return taps[Canon(name)] = value;
    }

    // ---- auto-calibration: progress runs with time while engaged at a speed within range ----

    void Tick()
    {
        var now = DateTime.UtcNow;
        if (acRunning && SpeedInRange()) acSeconds += (now - acLast).TotalSeconds;
        acLast = now;
        if (acRunning && acSeconds >= s.AutocalSeconds)
        {
            acRunning = false; acDone = true; acSeconds = s.AutocalSeconds; acDoneAt = now;
        }
    }

    bool SpeedInRange()
    {
        double Read(string tap, double fallback) => double.TryParse(taps.GetValueOrDefault(tap), NumberStyles.Float, Inv, out var v) ? v : fallback;
        double speed = Read("ROSpeed", 0);
        return speed >= Read("acdsmv", double.MinValue) && speed <= Read("acdsxv", double.MaxValue);
    }

    int AcProgress() => s.AutocalSeconds <= 0 ? 100 : (int)Math.Min(100, acSeconds * 100 / s.AutocalSeconds);
    string AcState() => acDone ? "4" : acRunning ? "3" : acSeconds > 0 ? "2" : "0";

    bool AutocalCommand(string command)
    {
        switch (command)
        {
            case "0": acRunning = acDone = false; acSeconds = 0; summaryId = -1; break;
            case "1":
                if (acDone) { acDone = false; acSeconds = 0; }
                acRunning = true; acLast = DateTime.UtcNow; break;
            case "2": acRunning = false; break;
            default: return false;
        }
        return true;
    }

    byte[] HeartBeat(byte[] p)
    {
        var b = Head(p, 3);
        b.Add(0x01);
        b.Add(p.Length > 4 ? p[4] : (byte)0);
        b.Add(p.Length > 5 ? p[5] : (byte)0);
        b.Add(acRunning ? (byte)1 : (byte)0);
        b.Add(0);
        b.Add(warning);
        warning = 0;
        return WithLength(b);
    }

    // ---- the setup file (controller to phone) and VDB/CFG files (phone to controller) ----

    byte[]? FileTransfer(byte[] p)
    {
        int page = p[2], cmd = p[3];
        var b = Head(p, 4);
        if (page == 6 && cmd == 2)
        {
            setupFile = Encoding.ASCII.GetBytes(string.Join("\n", taps.Where(t => !ReadOnly(t.Key)).Select(t => t.Key + ": " + t.Value)) + "\nendc\n");
            b.AddRange(new byte[3]);
            Int(b, setupFile.Length);
        }
        else if (page == 5 && cmd == 3 && p.Length >= 12)
        {
            // be 41 05 03 <five-byte packet number> <len> <sum>
            int n = (int)Int(p, 5), offset = (n - 1) * Chunk;
            bool ok = setupFile != null && n >= 1 && offset < setupFile.Length;
            b.Add(ok ? (byte)0 : (byte)1);
            Short(b, n);
            if (ok) b.AddRange(setupFile!.Skip(offset).Take(Chunk));
        }
        else if (page == 5 && cmd == 0)
        {
            upload = new MemoryStream();
            lastChunk = -1;
            b.Add(0);
        }
        else if (page == 5 && cmd == 1 && p.Length >= 11)
        {
            // be 41 05 01 <n> <data> <00 e9> <len> <sum>
            int n = p[4] << 8 | p[5];
            b.Add(upload == null ? (byte)1 : (byte)0);
            b.Add(p[4]); b.Add(p[5]);
            if (upload != null && n != lastChunk)
            {
                upload.Write(p, 6, p.Length - 11);
                lastChunk = n;
                if (n == 0xFFFF) FinishUpload();
            }
        }
        else return null;
        return WithLength(b);
    }

    void FinishUpload()
    {
        if (upload == null) return;
        receivedVdb = Encoding.ASCII.GetString(upload.ToArray()).TrimEnd('\0');
        upload = null;
        Log?.Invoke("VDB/CFG file received, " + receivedVdb.Length + " bytes");
    }

    /// <summary>be 46 00 02 switches to the received VDB (its values become the TAPs); be 46 00 00
    /// resets. The reply carries the active VDB's name.</summary>
    byte[] VdbCommand(byte[] p)
    {
        byte status = 0;
        if (p[3] == 2)
        {
            FinishUpload();
            if (receivedVdb == null) status = 1;
            else ApplyVdb(receivedVdb);
        }
        var b = Head(p, 4);
        b.Add(status);
        b.Add(p[3]);
        Pad(b, b.Count + 14);
        b.AddRange(Encoding.ASCII.GetBytes(VdbName()));
        b.Add(0);
        return WithLength(b);
    }

    void ApplyVdb(string text)
    {
        foreach (var raw in text.Split('\n'))
        {
            string line = raw.Trim();
            if (line == "endc") break;
            int i = line.IndexOfAny(new[] { ':', '=', ' ', '\t' });
            if (i <= 0) continue;
            string name = line[..i], value = line[(i + 1)..].Trim().TrimStart(':', '=').Trim();
            if (value.Length > 0 && !ReadOnly(name)) taps[Canon(name)] = value;
        }
    }

    string VdbName() => taps.GetValueOrDefault("vms", "").Replace("\"", "").Trim();

    // ---- files under A:\Passcode\ (8e 93 15: 01 read, 02 write, 03 delete; 8e a9 01 05 install) ----

    byte[]? FileRequest(byte[] p)
    {
        var b = Head(p, 4);
        if (p[3] == 3)
        {
            b.Add(files.Remove(CString(p, 4)) ? (byte)1 : (byte)0);
            return Sum(b);
        }
        if (p.Length < 5 || p[3] is not (1 or 2)) return null;
        bool write = p[3] == 2;
        int op = p[4];
        b.Add((byte)(op - 1));
        long id = Int(p, 5);
        if (op == 1)
        {
            string path = CString(p, 5);
            long size = 0;
            id = 0;
            if (!write && files.TryGetValue(path, out var data))
            {
                id = nextHandle++;
                handles[id] = (path, new MemoryStream(data), false);
                size = data.Length;
            }
            else if (write && path.StartsWith("A:\\Passcode\\", StringComparison.OrdinalIgnoreCase))
            {
                id = nextHandle++;
                handles[id] = (path, new MemoryStream(), true);
            }
            Int(b, id);
            Int(b, size);
            if (write)
            {
                string name = Path.GetFileName(path.Replace('\\', '/'));
                Text(b, name, Math.Max(11, name.Length + 1));
            }
        }
        else if (op == 2)
        {
            long offset = Int(p, 9);
            int n = p.Length > 13 ? p[13] : 0;
            Int(b, id);
            Int(b, offset);
            if (!handles.TryGetValue(id, out var h) || h.Upload != write || offset < 0) b.Add(0);
            else if (write)
            {
                n = Math.Min(n, p.Length - 16);
                h.Data.Position = offset;
                h.Data.Write(p, 14, n);
                b.Add((byte)n);
            }
            else
            {
                var data = h.Data.ToArray();
                n = (int)Math.Max(0, Math.Min(n, data.Length - offset));
                b.Add((byte)n);
                b.AddRange(data.Skip((int)offset).Take(n));
            }
        }
        else if (op == 3)
        {
            if (handles.Remove(id, out var h) && h.Upload) files[h.Path] = h.Data.ToArray();
            Int(b, id);
        }
        else return null;
        return Sum(b);
    }

    /// <summary>Installs the licence codes of a file into A:\Passcode\license.json. Status: 0 done,
    /// 2 file not found, 4 not a licence of this controller, 5 empty.</summary>
    byte[] Install(byte[] p)
    {
        string path = Encoding.ASCII.GetString(p, 5, Math.Min(p[4], p.Length - 7));
        byte status = 2;
        if (files.TryGetValue(path, out var data))
        {
            string text = Encoding.UTF8.GetString(data).Replace("\0", "").Trim();
            status = 5;
            if (text.Length > 0)
            {
                status = 4;
                try
                {
                    var json = JsonNode.Parse(text)!;
                    var codes = json["codeList"]!.AsArray().Select(c => (string)c!).ToList();
                    if ((string?)json["sn"] == s.SerialNumber)
                    {
                        var installed = files.TryGetValue(LicensePath, out var old) ? JsonNode.Parse(old)!["codeList"]!.AsArray().Select(c => (string)c!).ToList() : new List<string>();
                        files[LicensePath] = LicenseFile(installed.Union(codes));
                        status = 0;
                    }
                }
                catch (Exception e) when (e is JsonException or InvalidOperationException or NullReferenceException) { }
            }
        }
        var b = Head(p, 4);
        b.Add(status);
        return Sum(b);
    }

    byte[] LicenseFile(IEnumerable<string> codes) => Encoding.UTF8.GetBytes(new JsonObject
    {
        ["sn"] = s.SerialNumber,
        ["codeList"] = new JsonArray(codes.Select(c => (JsonNode?)JsonValue.Create(c)).ToArray())
    }.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

    // ---- remote display: 8e 8c 03 <mode> on/off, 8e 8c 00 <key> key press, any other page asks
    //      for the screen, answered with one frame per line: the request names no line, and the
    //      app asks once after a key press for the whole screen ----

    List<byte[]> RemoteDisplay(byte[] p)
    {
        var replies = new List<byte[]>();
        if (p[2] == 3)
        {
            rdiOn = p[3] != 0;
            menuOpen = false;
            menuIndex = 0;
            var b = Head(p, 4);
            Pad(b, 8);
            replies.Add(Sum(b));
        }
        else if (rdiOn && p[2] == 0) Key(p[3]);
        else if (rdiOn)
        {
            var lines = ScreenLines();
            for (byte n = 0; n < 2; n++)
            {
                // 8f 8c <page> cursorX cursorY cursorMode line <17 chars> <5 reserved> flags
                var b = Head(p, 3);
                b.Add(0); b.Add(menuOpen ? (byte)0 : (byte)1); b.Add(menuOpen ? (byte)0 : (byte)1);
                b.Add(n);
                Text(b, lines[n], 17);
                Pad(b, b.Count + 6);
                replies.Add(Sum(b));
            }
        }
        return replies;
    }

    void Key(int key)
    {
        switch (key)
        {
            case 0: menuOpen = true; break;
            case 4: menuOpen = false; break;
            case 1 or 8 when !menuOpen: menuIndex = (menuIndex + Menu.Length - 1) % Menu.Length; break;
            case 2 or 3 when !menuOpen: menuIndex = (menuIndex + 1) % Menu.Length; break;
        }
    }

    string[] ScreenLines() => !menuOpen ? new[] { "Main Menu", Menu[menuIndex] } : menuIndex switch
    {
        0 => new[] { "SN " + s.SerialNumber, "FW " + $"{fw[0]}.{fw[1]:D3}.{fw[2]:D3}.{fw[3]}" },
        1 => new[] { "Vehicle", VdbName() },
        _ => new[] { "Auto Cal " + Get("acdss"), AcProgress() + " %" }
    };
}
