// The stand-in controller (stubs/Device): its loopback links. One TCP port per Bluetooth RFCOMM
// service (TSIP frames both ways; the Object Push service takes firmware images) and the UART
// daemon port (the app sends 16-byte headed packets, the daemon answers with raw serial bytes).
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DeviceStandIn;

public sealed partial class Controller : IDisposable
{
    public const string AgRemoteUuid = "00001101-0000-45f1-8261-348c316a014a";
    public const string ApUuid = "00001101-0001-45f1-8261-348c316a014a";
    /// <summary>Bluetooth Object Push: a client sends a big-endian int32 length and the image, and
    /// reads one byte back, 1 if the image was taken, 0 if not.</summary>
    public const string ObjectPushUuid = "00001105-0000-1000-8000-00805f9b34fb";
    const uint HeaderStart = 0xA3A58329, HeaderVersion = 0x86753001, HeaderEnd = 0x5C5A7CD6;

    readonly List<TcpListener> listeners = new();
    readonly List<TcpClient> clients = new();
    readonly Dictionary<string, int> rfcommPorts = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Prints each request and reply when set.</summary>
    public Action<string>? Log { get; set; }
    public int UartPort { get; private set; }
    /// <summary>Bound loopback port of each RFCOMM service UUID.</summary>
    public IReadOnlyDictionary<string, int> RfcommPorts => rfcommPorts;
    /// <summary>Links the app holds open now.</summary>
    public int OpenLinks { get { lock (clients) return clients.Count; } }
    /// <summary>Serial number named by the last UART control packet.</summary>
    public string? UartSerial { get; private set; }
    /// <summary>UART daemon connections open now.</summary>
    public int UartLinks => uartLinks;
    int uartLinks;

    public static Controller FromFile(string? path = null) => new(DeviceSettings.Load(path));

    public Controller Start()
    {
        UartPort = Listen(s.UartPort, c => { Interlocked.Increment(ref uartLinks); try { Serve(c, "uart", true); } finally { Interlocked.Decrement(ref uartLinks); } });
        foreach (var (uuid, port) in s.Rfcomm)
            rfcommPorts[uuid] = Listen(port, uuid.Equals(ObjectPushUuid, StringComparison.OrdinalIgnoreCase) ? ReceivePush : c => Serve(c, uuid[..13], false));
        return this;
    }

    public void Stop()
    {
        lock (listeners) { listeners.ForEach(l => l.Stop()); listeners.Clear(); }
        lock (clients) { clients.ForEach(c => c.Close()); clients.Clear(); }
    }

    public void Dispose() => Stop();

    int Listen(int port, Action<TcpClient> serve)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        lock (listeners) listeners.Add(listener);
        Run(() =>
        {
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                lock (clients) clients.Add(client);
                Run(() =>
                {
                    try { serve(client); }
                    finally { client.Close(); lock (clients) clients.Remove(client); }
                });
            }
        });
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>A link's thread ends when its socket closes; nothing it meets may end the process.</summary>
    void Run(Action action) => new Thread(() =>
    {
        try { action(); }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException or InvalidOperationException) { }
        catch (Exception e) { Log?.Invoke("link closed: " + e.Message); }
    }) { IsBackground = true }.Start();

    void Serve(TcpClient client, string tag, bool uart)
    {
        var stream = client.GetStream();
        var buffer = new byte[4096];
        var pending = new List<byte>();
        var frame = new List<byte>();
        bool inFrame = false, dle = false;
        int read;
        while ((read = stream.Read(buffer)) > 0)
        {
            IEnumerable<byte> bytes = buffer.Take(read);
            if (uart)
            {
                pending.AddRange(bytes);
                var data = Unwrap(pending);
                if (data == null) return;
                bytes = data;
            }
            foreach (byte x in bytes)
            {
                // DLE <data, DLE doubled> DLE ETX; bytes between frames (the app's two zeros) are skipped.
                if (!inFrame) { if (x == 0x10) { inFrame = true; dle = false; frame.Clear(); } continue; }
                if (dle)
                {
                    dle = false;
                    if (x == 0x10) { frame.Add(x); continue; }
                    if (x == 0x03) { inFrame = false; if (frame.Count > 0) Answer(stream, tag, frame.ToArray()); continue; }
                    frame.Clear();
                }
                if (x == 0x10) dle = true; else frame.Add(x);
            }
        }
    }

    void Answer(Stream stream, string tag, byte[] request)
    {
        Log?.Invoke($"{tag} > {Convert.ToHexString(request)}");
        var wire = new List<byte>();
        List<byte[]> replies;
        try { replies = Handle(request); }
        catch (Exception e) when (e is ArgumentException or IndexOutOfRangeException or FormatException or OverflowException)
        {
            Log?.Invoke($"{tag}: malformed request ({e.Message})");
            return;
        }
        foreach (var reply in replies)
        {
            Log?.Invoke($"{tag} < {Convert.ToHexString(reply)}");
            wire.Add(0x10);
            foreach (byte x in reply) { wire.Add(x); if (x == 0x10) wire.Add(x); }
            wire.Add(0x10);
            wire.Add(0x03);
        }
        if (wire.Count > 0) stream.Write(wire.ToArray());
    }

    /// <summary>Takes whole daemon packets off the front of pending: CONTROL (type 6) names the
    /// module by serial number, DATA (type 1) carries serial bytes. Null closes the link: no
    /// module has that serial number.</summary>
    List<byte>? Unwrap(List<byte> pending)
    {
        var data = new List<byte>();
        while (pending.Count >= 16)
        {
            var h = pending.Take(16).ToArray();
            if (BinaryPrimitives.ReadUInt32BigEndian(h) != HeaderStart || BinaryPrimitives.ReadUInt32BigEndian(h.AsSpan(4)) != HeaderVersion
                || BinaryPrimitives.ReadUInt32BigEndian(h.AsSpan(12)) != HeaderEnd)
            {
                pending.RemoveAt(0);
                continue;
            }
            int type = BinaryPrimitives.ReadInt16BigEndian(h.AsSpan(8)), length = BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(10));
            if (pending.Count < 16 + length) break;
            var body = pending.Skip(16).Take(length).ToArray();
            pending.RemoveRange(0, 16 + length);
            if (type == 1) data.AddRange(body);
            else if (type == 6 && length >= 40)
            {
                int end = Array.IndexOf(body, (byte)0, 0, 32);
                UartSerial = Encoding.ASCII.GetString(body, 0, end < 0 ? 32 : end);
                Log?.Invoke($"uart: control, serial {UartSerial}, port {BinaryPrimitives.ReadInt32BigEndian(body.AsSpan(32))}, flags {BinaryPrimitives.ReadInt32BigEndian(body.AsSpan(36))}");
                if (!UartSerial.Equals(s.SerialNumber, StringComparison.OrdinalIgnoreCase)) return null;
            }
        }
        return data;
    }

    void ReceivePush(TcpClient client)
    {
        var stream = client.GetStream();
        var length = new byte[4];
        stream.ReadExactly(length);
        var image = new byte[BinaryPrimitives.ReadInt32BigEndian(length)];
        stream.ReadExactly(image);
        stream.WriteByte(ReceiveFirmware(image) ? (byte)1 : (byte)0);
    }
}
