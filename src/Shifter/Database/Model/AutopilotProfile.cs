/*
 * Autopilot profile row model with file and display names, a status id and its raw data text.
 */
using Shifter.Database.Utils;

namespace Shifter.Database.Model;

class AutopilotProfile : DatabaseBaseModel
{
    public string VdbFileName { get; set; }
    public string? VdbName { get; set; }
    public int StatusId { get; set; }
    public string Data { get; set; }

    public override IDataModel? Get(int Id)
    {
        return null;
    }
}
