/*
 * Shared table-name constants; DB_INFO matches the table that DBInfo queries.
 */
namespace Shifter.Database.Utils;

public class Tables
{
    public const string VEHICLE = "Vehicle";
    public const string AUTOPILOT_VEHICLE_CONFIG = "autopilot_guidance_config";
    public const string USER_AUTOPILOT_PROFILE = "User_Autopilot_Profile";
    public const string DB_INFO = "DBInfo";
}
