/*
 * Flat row shape for raw queries on the autopilot profile tables. Property names match column
 * names, so a query fills only the columns it selects and leaves the rest at their defaults.
 */
namespace Shifter.Database.Model;

public class Persistables
{
    // required for content provider interface
    public int _id { get; set; }

    // autopilot_profile table columns
    public string series { get; set; }
    public string name { get; set; }
    public int vehicleTypeId { get; set; }
    public int vehicleSubTypeId { get; set; }
    public int manufacturerId { get; set; }
    public int vehicleOptionId { get; set; }
    public int autopilotPlatformOptionId { get; set; }
    public int seriesId { get; set; }
    public string model { get; set; }
    public float wheelbase { get; set; }
    public float antennaForwardOffset { get; set; }
    public float antennaVerticalOffset { get; set; }
    public float manualOverrideThreshold { get; set; }
    public int autopilotProfileId { get; set; }
    public string data { get; set; }

    // autopilot_vehicle_profile_origin table columns
    public string vdbFileName { get; set; }
    public string vdbName { get; set; }
    public string statusId { get; set; }
}
