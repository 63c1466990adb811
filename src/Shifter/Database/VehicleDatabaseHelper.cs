/*
 * Reads, inserts, updates and deletes Vehicle rows through EquipmentDatabase.Instance, addressing
 * each row by its Id.
 */
using Shifter.Database.Model;

namespace Shifter.Database;

public class VehicleDatabaseHelper
{
    internal Vehicle? GetVehicle(int aVehicleId)
    {
        List<Vehicle>? vehicleData = EquipmentDatabase.Instance.Query<Vehicle>("SELECT * FROM Vehicle WHERE Id = ?", aVehicleId);
        // Returns the first matching row, or null when nothing matches.
        return vehicleData != null && vehicleData.Any() ? vehicleData[0] : null;
    }

    public void DeleteVehicle(int aVehicleId)
    {
        var aVehicle = GetVehicle(aVehicleId);
        // The existence check means deleting an unknown id does nothing.
        if (aVehicle != null)
        {
            EquipmentDatabase.Instance.Query<Vehicle>("DELETE FROM Vehicle WHERE Id = ?", aVehicleId);
        }
    }

    public long InsertVehicle(Vehicle aVehicle)
    {
        EquipmentDatabase.Instance.Insert(aVehicle);
        // Returns the Id held by the object once the insert call has run.
        return aVehicle.Id;
    }

    public long UpdateVehicle(Vehicle aVehicle)
    {
        EquipmentDatabase.Instance.Update(aVehicle);
        return aVehicle.Id;
    }

    internal List<Vehicle>? GetAllVehicles()
    {
        return EquipmentDatabase.Instance.Query<Vehicle>("SELECT * FROM Vehicle");
    }
}
