/*
 * Creates and reads user-owned copies of autopilot profiles. CopyToUserAutopilotProfile reads a
 * source row from autopilot_profile, copies its data and id, derives a display name from that
 * data, and inserts the copy. GetUserAutopilotProfile returns only the stored data text.
 */
using Shifter.Database.Utils;
using Shifter.Util;

namespace Shifter.Database.Model;

public class UserAutopilotProfile : DatabaseBaseModel
{
    public string name { set; get; }
    public int autopilotVehicleProfileOriginId { set; get; }
    public int parentAutopilotProfileId { set; get; }
    public string data { set; get; }

    public override IDataModel? Get(int Id)
    {
        return null;
    }

    public bool InsertUserAutopilotProfile()
    {
        // True when the insert reports at least one affected row.
        return EquipmentDatabase.Instance.Insert(this) > 0;
    }

    public static UserAutopilotProfile? CopyToUserAutopilotProfile(int autopilotProfileId)
    {
        UserAutopilotProfile? userAutopilotProfile = null;
        List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>
                ("SELECT * FROM autopilot_profile where _id = ?", autopilotProfileId);
        // When no source row matches the id, nothing is inserted and null is returned.
        if (persistables.Count > 0)
        {
            var persistable = persistables[0];
            userAutopilotProfile = new UserAutopilotProfile();
            userAutopilotProfile.data = persistable.data;
            userAutopilotProfile.parentAutopilotProfileId = persistable._id;


            userAutopilotProfile.name = GetVehicleName(persistable.data);
            // An origin id of 0 marks a copy that was taken from an autopilot profile.
            userAutopilotProfile.autopilotVehicleProfileOriginId = 0;

            userAutopilotProfile.InsertUserAutopilotProfile();
        }
        return userAutopilotProfile;
    }

    public static string? GetUserAutopilotProfile(int id)
    {
        // Only the data column is selected, so every other field of the mapped Persistables stays
        // at its default.
        List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>
            ("SELECT data FROM UserAutopilotProfile where Id = ?", id);
        if (persistables.Count > 0)
        {
            var persistable = persistables[0];
            return persistable.data;
        }
        return null;
    }

    private static string? GetVehicleName(string profileData)
    {
        // Reads the vms value from the profile data and passes Unknown as the fallback argument.
        string? vehicleName = VehicleUtil.GetVdbValueAsString("vms", profileData, "Unknown");
        if (vehicleName.StartsWith("\"") && vehicleName.EndsWith("\""))
        {
            // Removes a single pair of surrounding quotes: for "R8" (4 chars), Substring(1, 2)
            // gives R8.
            vehicleName = vehicleName.Substring(1, vehicleName.Length - 1 - 1);
        }
        return vehicleName;
    }
}
