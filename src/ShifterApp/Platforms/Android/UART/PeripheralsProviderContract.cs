using Uri = Android.Net.Uri;

namespace ShifterApp.Platforms.Android.UART;

/// <summary>
/// Names and URI of the peripherals content provider: device type strings and the columns of its
/// device table.
/// </summary>
internal class PeripheralsProviderContract
{
    /// <summary>
    /// The values are matched against the type column as plain strings; changing any of them breaks
    /// lookup of rows that are already stored.
    /// </summary>
    public static class DeviceType
    {
        public static string DEVICE_TYPE_UNKNOWN = "unknown";

        public static string DEVICE_TYPE_ORFF = "aggps262";

        public static string DEVICE_TYPE_SCM = "scm";

        public static string DEVICE_TYPE_CERES = "ceres";

        public static string DEVICE_TYPE_SITO = "sito";

        public static string DEVICE_TYPE_AHI = "ahi";

        public static string DEVICE_TYPE_POLLUX = "pollux";

        public static string DEVICE_TYPE_POLLUX3 = "pollux3";

        public static string DEVICE_TYPE_WAHOO = "wahoo";

        public static string DEVICE_TYPE_KYLUN = "kylun";

        public static string DEVICE_TYPE_HULK = "hulk";

        public static string DEVICE_TYPE_RENO = "reno";

        public static string DEVICE_TYPE_KATO = "kato";

        public static string DEVICE_TYPE_HERO = "hero";

        public static string DEVICE_TYPE_FRESNO = "fresno";

        public static string DEVICE_TYPE_MAGNUS = "magnus";

        public static string DEVICE_TYPE_CUDA = "cuda";

        public static string DEVICE_TYPE_BARRA = "barra";

        public static string DEVICE_TYPE_WOLVERINE = "wolverine";

        public static string DEVICE_TYPE_VOX = "vox";

        public static string DEVICE_TYPE_HOMER = "homer";

        public static string DEVICE_TYPE_HEBE = "hebe";

        public static string DEVICE_TYPE_SPAWN = "spawn";

        public static string DEVICE_TYPE_DANU = "danu";

        public static string DEVICE_TYPE_YUBA = "yuba";

        public static string DEVICE_TYPE_MOSE = "mose";

        public static string DEVICE_TYPE_YOLO = "yolo";

        public static string DEVICE_TYPE_MANATEE = "manatee";

        public static string DEVICE_TYPE_MODULEX = "modulex";

        public static string DEVICE_TYPE_SHIFTER = "shifter";

        public static string DEVICE_TYPE_SHIFTER_DEMETER = "shifter_steering";

        public static string DEVICE_TYPE_VM430 = "vm430";

        public static string DEVICE_TYPE_VM420 = "vm420";

        public static string DEVICE_TYPE_VM415 = "vm415";

        public static string DEVICE_TYPE_VM410 = "vm410";

        public static string DEVICE_TYPE_VMCATMT = "vmcatmt";

        public static string DEVICE_TYPE_VMJ1939 = "vmj1939";

        public static string DEVICE_TYPE_VM431 = "vm431";

        public static string DEVICE_TYPE_SATURN = "saturn";

        public static string DEVICE_TYPE_G12 = "g12";

        public static string DEVICE_TYPE_G10 = "g10";

        public static string DEVICE_TYPE_GEMINI = "gemini";

        public static string DEVICE_TYPE_TORCH = "torch";

        public static string DEVICE_TYPE_ISO_ECU = "isoecu";

        public static string DEVICE_TYPE_FREON = "freon";

        public static string DEVICE_TYPE_SERIAL_VR = "serial_vr";

        /// <summary>
        /// PG200 is the only upper-case value; any comparison that is case-sensitive must use it
        /// exactly as written.
        /// </summary>
        public static string? DEVICE_TYPE_PG200 = "PG200";

        public static string? DEVICE_TYPE_UCA7 = "uca-7";

        public static string DEVICE_TYPE_ANDROID_TABLET_GPS = "androidgps";

        public static string DEVICE_TYPE_SIMULATED_GPS_DEVICE = "simulatedGPSDevice";

        public static string DEVICE_TYPE_NICKEL = "nickel";

        public static string DEVICE_TYPE_NICKEL_DEMETER = "nickel_steering";

        public static string DEVICE_TYPE_WHIPPET = "whippet";

        public static string DEVICE_TYPE_WHIPPET_DEMETER = "whippet_steering";
    }
    /// <summary>
    /// The authority for the PeripheralsProvider.
    /// </summary>
    public const string AUTHORITY = "com.brimeto.ag.peripherals.provider.PeripheralsProvider";

    /// <summary>
    /// The base URI for the PeripheralsProvider's databse.
    /// </summary>
    public const string BASE_URI_STR = "content://" + AUTHORITY + "/";

    /// <summary>
    /// The table name for peripherals
    /// </summary>
    public const string PERIPHERAL_DEVICE_PATH = "device";

    /// <summary>
    /// Column name that will be assigned an ID of the peripheral
    /// </summary>
    public const string DEVICE_ID_COL = "_id";

    /// <summary>
    /// Column name that will be assigned a type of the peripheral
    /// </summary>
    public const string DEVICE_TYPE_COL = "type";

    /// <summary>
    /// Column name that will be assigned a name of the peripheral
    /// </summary>
    public const string DEVICE_NAME_COL = "name";

    /// <summary>
    /// Column name that will be assigned a serial number of the peripheral
    /// </summary>
    public const string DEVICE_SERIAL_NUMBER_COL = "serialNumber";

    /// <summary>
    /// Column name that will be assigned a software version. Not all peripherals have this.
    /// </summary>
    public const string DEVICE_SW_VERSION_COL = "swVersion";

    /// <summary>
    /// Column name that will be assigned a hardware version. Not all peripherals have this.
    /// </summary>
    public const string DEVICE_HW_VERSION_COL = "hwVersion";

    /// <summary>
    /// Column name that will be assigned the manufacturer. Not all peripherals have this.
    /// </summary>
    public const string DEVICE_MANUFACTURER_COL = "manufacturer";

    /// <summary>
    /// Column name that will be assigned the product name. Not all peripherals have this.
    /// </summary>
    public const string DEVICE_PRODUCT_NAME_COL = "productName";

    /// <summary>
    /// Column name that will be assigned the supported features. Not all peripherals have this.
    /// The value will not be prescriptive.
    /// The data is stored as an integer, however many peripherals can have more features than
    /// there will be available bits in the data type.
    /// </summary>
    public const string DEVICE_SUPPORTED_FEATURES_COL = "supportedFeatures";

    /// <summary>
    /// Column name that will be assigned the connection type. The value will not be prescriptive.
    /// </summary>
    public const string DEVICE_CONNECTION_TYPE_COL = "connectionType";

    /// <summary>
    /// Column name that will be assigned the connection details. The value will not be prescriptive.
    /// </summary>
    public const string DEVICE_CONNECTION_DETAILS_COL = "connectionDetails";

    /// <summary>
    /// Column name that will be assigned the extra1 value. 
    /// </summary>
    public const string DEVICE_INFO_EXTRA1_COL = "extra1";

    /// <summary>
    /// Column name that will be assigned the extra2 value.
    /// </summary>
    public const string DEVICE_INFO_EXTRA2_COL = "extra2";

    /// <summary>
    /// Column name that will be assigned the extra3 value.
    /// </summary>
    public const string DEVICE_INFO_EXTRA3_COL = "extra3";

    /// <summary>
    /// Column name that will be assigned whether the device is connected or not.
    /// Correcting some data within the peripherals provider might happen because
    /// if there is not a service running to keep this data updated, it will not
    /// be accurate.
    /// </summary>
    public const string DEVICE_CONNECTED_STATE_COL = "connected";

    /// <summary>
    /// Column name that will be assigned whether the device is being updated or not.
    /// </summary>
    public const string DEVICE_UPDATING_STATE_COL = "updating";

    /// <summary>
    /// Has the same value as DeviceType.DEVICE_TYPE_SHIFTER, and the two must stay equal.
    /// </summary>
    public const string DEVICE_TYPE_SHIFTER = "shifter";

    public static Uri URI_DEVICES()
    {
        return Uri.Parse(BASE_URI_STR + PERIPHERAL_DEVICE_PATH);
    }
}
