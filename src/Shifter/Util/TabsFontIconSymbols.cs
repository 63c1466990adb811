/*
 * Maps icon names to font glyph code points in the Unicode Private Use Area, with several names
 * sharing one glyph value.
 */
namespace Shifter.Util
{
    public enum TabsFontIconSymbols
    {
        Folder = 0xE938,
        Device = 0xE9B1,
        BluetoothOff = 0xE99F,
        MagnifyingGlass = 0xE71E,
        Menu = 0xE947,
        Help = 0xE929,
        DisconnectedDevice = 0xE9B2,
        Envelope = 0xE9B3,
        CheckMarkCircle = 0xE9B0,
        RegularCheckMark = 0xE70F,
        WarningExclamation = 0xE746,
        RemoveFile = 0xE91B,
        /// <summary>
        /// UpdateComplete equals CheckMarkCircle (0xE9B0), so the two compare equal and ToString on
        /// that value may return either name.
        /// </summary>
        UpdateComplete = 0xE9B0,
        UnableToUpdate = 0xE746,
        DeviceDisconnected = 0xE9B2,
        /// <summary>
        /// DeviceConnected shares 0xE70F with RegularCheckMark and CorrectIcon; DeviceListIcon
        /// likewise aliases Device at 0xE9B1, with the same equality and naming effects.
        /// </summary>
        DeviceConnected = 0xE70F,
        DropDownArrow = 0xE91E,
        Info = 0xE716,
        Home = 0xE9E4,
        Configuration = 0xE717,
        License = 0xEA22,
        AutoPilot = 0xE926,
        LogOut = 0xE918,
        Organization = 0xE97E,
        DeviceListIcon = 0xE9B1,
        Calibrate = 0xE95E,
        ExportLog = 0xE95B,
        BeaconDevice = 0xEB51,
        BackIcon = 0xE9E9,
        Vehicle = 0xEA23,
        RadioChecked = 0xE9E8,
        RadioUnchecked = 0xE9E7,
        TickIcon = 0xE750,
        SummaryIcon = 0xE964,
        CorrectIcon = 0xE70F,
        UpdateFirmware = 0xE751,
        FilterIcon = 0xE71C,
        SortIcon = 0xE9E2
    }
}
