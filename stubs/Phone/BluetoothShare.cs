// Stand-in for Android's share chooser (ACTION_CHOOSER over ACTION_SEND), the system's Bluetooth share app
// ("com.android.bluetooth") it offers, and the notification access screen. The Bluetooth share asks for a paired device
// and sends the file to the device's Object Push service (a big-endian int32 length, the file, one byte back: 1 taken,
// 0 refused) at about Bluetooth's speed, posting its "Sending" progress, then "Sent" or "not sent" notifications.
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Runtime;
using Java.Util;

namespace Phone;

internal sealed partial class Os
{
    private const string BluetoothSharePackage = "com.android.bluetooth";
    private const int ShareChunk = 8192, ShareChunkMillis = 125;
    private static readonly UUID ObjectPush = UUID.FromString("00001105-0000-1000-8000-00805f9b34fb");
    private static int shares;

    /// <summary>The chooser over a send intent: Bluetooth takes it, then asks for the device.</summary>
    private static OpenRequest ShareChooser(Intent chooser)
    {
        var file = (chooser.GetParcelableExtra(Intent.ExtraIntent) as Intent)?.GetParcelableExtra(Intent.ExtraStream) as Android.Net.Uri;
        return Ask("share chooser", chooser.GetStringExtra(Intent.ExtraTitle) ?? "Share", ["Bluetooth", "Cancel"], (button, text) =>
        {
            if (button == "Bluetooth")
            {
                var devices = BluetoothAdapter.DefaultAdapter?.BondedDevices.ToList() ?? [];
                PhoneHost.AddOpen(Ask("dialog", "Choose Bluetooth device", [.. devices.Select(d => d.Name), "Cancel"], (name, _) =>
                {
                    if (devices.FirstOrDefault(d => d.Name == name) is { } device)
                        new Thread(() => SendByBluetooth(device, file)) { IsBackground = true }.Start();
                    return true;
                }));
            }
            return true;
        });
    }

    private static void SendByBluetooth(BluetoothDevice device, Android.Net.Uri file)
    {
        int id = Interlocked.Increment(ref shares);
        string name = Path.GetFileName(Uri.UnescapeDataString(file.Path ?? file.ToString()));
        bool sent = false;
        try
        {
            using var input = Android.App.Application.Context.ContentResolver.OpenInputStream(file);
            var data = new MemoryStream();
            input.CopyTo(data);
            var socket = device.CreateRfcommSocketToServiceRecord(ObjectPush);
            socket.Connect();
            try
            {
                var length = new byte[4];
                System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(length, (int)data.Length);
                socket.OutputStream.Write(length);
                for (int done = 0; done < data.Length;)
                {
                    int count = (int)Math.Min(ShareChunk, data.Length - done);
                    socket.OutputStream.Write(data.GetBuffer(), done, count);
                    done += count;
                    int percent = (int)(done * 100L / data.Length);
                    ShareNotification(id, "Bluetooth share: Sending " + name, percent + "%", percent);
                    Thread.Sleep(ShareChunkMillis);
                }
                sent = socket.InputStream.ReadByte() == 1;
            }
            finally
            {
                socket.Close();
            }
        }
        catch (Exception e) when (e is IOException or Java.IO.IOException)
        {
        }
        PhoneHost.CancelNotification(BluetoothSharePackage, id);
        ShareNotification(id, sent ? "Bluetooth share: Sent " + name : "Bluetooth share: File " + name + " not sent", sent ? "100% complete" : "", -1);
    }

    /// <summary>Posts the share's notification; progress -1 posts none.</summary>
    private static void ShareNotification(int id, string title, string text, int progress)
    {
        var notification = new Notification();
        notification.Extras.PutString(Notification.ExtraTitle, title);
        notification.Extras.PutString(Notification.ExtraText, text);
        if (progress >= 0)
        {
            notification.Extras.PutInt(Notification.ExtraProgress, progress);
            notification.Extras.PutInt(Notification.ExtraProgressMax, 100);
        }
        PhoneHost.PostNotification(BluetoothSharePackage, id, notification);
    }

    /// <summary>The settings screen where the user lets apps read notifications.</summary>
    private static OpenRequest NotificationAccess() =>
        Ask("settings", "Notification access", ["Allow", "Back"], (button, text) =>
        {
            if (button == "Allow")
                PhoneHost.EnabledListenerPackages.Add(Android.App.Application.Context.PackageName);
            return true;
        });
}
