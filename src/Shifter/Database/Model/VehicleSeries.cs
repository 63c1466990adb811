/*
 * Row shape for a vehicle series, which belongs to a make.
 */
namespace Shifter.Database.Model;
public class VehicleSeries
{
    public string name { get; set; }
    public int makeId { get; set; }
    public int id { get; set; }
}
