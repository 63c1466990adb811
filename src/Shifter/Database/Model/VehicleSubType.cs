/*
 * Enumerates vehicle subtypes; members take implicit values 0 to 8 in declaration order, so
 * reordering shifts each value.
 */
namespace Shifter.Database.Model
{
    public enum VehicleSubType
    {
        REAR_BOOM_SPRAYER,
        FRONT_BOOM_SPRAYER,
        SUGAR_CANE_HARVESTER,
        COTTON_PICKER,
        FORAGE_HARVESTER,
        PEA_HARVESTER,
        GRAPE_HARVESTER,
        COTTON_STRIPPER,
        SOD_HARVESTER
    }
}
