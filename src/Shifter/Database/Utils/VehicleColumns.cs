/*
 * Column-name constants for the Vehicle table.
 */
namespace Shifter.Database.Utils;

public class VehicleColumns
{
    public const string ID = "id",
        Name = "name";
}
