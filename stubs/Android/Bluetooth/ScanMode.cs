// Stand-in for Xamarin's Android.Bluetooth.ScanMode, the enum of BluetoothAdapter's SCAN_MODE_* values.
namespace Android.Bluetooth
{
    public enum ScanMode
    {
        None = 20,
        Connectable = 21,
        ConnectableDiscoverable = 23,
    }
}
