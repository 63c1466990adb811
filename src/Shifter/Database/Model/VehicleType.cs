/*
 * Enumerates vehicle types, valued 0 to 11 in declaration order; OTHER is 8, not last, so
 * HARVESTER, TRUCK and RICE_TRANSPLANTER follow it.
 */
namespace Shifter.Database.Model
{
    public enum VehicleType
    {
        TRACTOR_2WD_MFWD,
        TRACTOR_4WD,
        TRACTOR_TRACKED,
        COMBINE,
        SPRAYER,
        FLOATER,
        DRAINAGE_MACHINE,
        SWATHER_WINDROWER,
        OTHER,
        HARVESTER,
        TRUCK,
        RICE_TRANSPLANTER,
    }
}
