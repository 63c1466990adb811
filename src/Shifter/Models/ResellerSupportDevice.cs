using Newtonsoft.Json;

namespace Shifter.Models;

/// <summary>
/// A device record in the reseller support list, filled from JSON using the camel-case keys shown.
/// </summary>
public class ResellerSupportDevice
{
    /// <summary>
    /// Gets or sets the I d.
    /// </summary>
    [JsonProperty(PropertyName = "iD")]
    public int ID { get; set; }
    /// <summary>
    /// Gets or sets the org I d.
    /// </summary>
    [JsonProperty(PropertyName = "orgID")]
    public int OrgID { get; set; }

    /// <summary>
    /// Gets or sets the serial number.
    /// </summary>
    [JsonProperty(PropertyName = "serialNumber")]
    public string SerialNumber { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the data collection device I d.
    /// </summary>
    [JsonProperty(PropertyName = "dataCollectionDeviceID")]
    public string DataCollectionDeviceID { get; set; }
    /// <summary>
    /// Gets or sets the dealer org I d.
    /// </summary>
    [JsonProperty(PropertyName = "dealerOrgID")]
    public string DealerOrgID { get; set; }
    /// <summary>
    /// Gets or sets the type of the device.
    /// </summary>
    [JsonProperty(PropertyName = "deviceType")]
    public string DeviceType { get; set; }
    /// <summary>
    /// Gets or sets the type of the device type role.
    /// </summary>
    [JsonProperty(PropertyName = "deviceTypeRole")]
    public string DeviceTypeRole { get; set; }
    /// <summary>
    /// Gets or sets the asset I d.
    /// </summary>
    [JsonProperty(PropertyName = "assetID")]
    public string AssetID { get; set; }

    /// <summary>
    /// Gets or sets the name of the asset.
    /// </summary>
    [JsonProperty(PropertyName = "assetName")]
    public string AssetName { get; set; }
    /// <summary>
    /// Gets or sets the s m u offset.
    /// </summary>
    [JsonProperty(PropertyName = "sMUOffset")]
    public double SMUOffset { get; set; }
    /// <summary>
    /// Gets or sets the firmware version.
    /// </summary>
    [JsonProperty(PropertyName = "firmwareVersion")]
    public string FirmwareVersion { get; set; }
}
