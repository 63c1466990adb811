namespace Shifter.Database.Model
{
    /// <summary>
    /// Vehicle makes. A value is the _id of the make in the manufacturer table and in
    /// vehicle_model.manufacturerId, so a number must never change; a new make takes the next one.
    /// </summary>
    public enum Manufacturer
    {
        AGCO = 0,
        CASE_IH = 1,
        CHALLENGER = 2,
        CLAAS = 3,
        DEUTZ_FAHR = 4,
        FENDT = 5,
        JOHN_DEERE = 6,
        KUBOTA = 7,
        MASSEY_FERGUSON = 8,
        NEW_HOLLAND = 9,
        VALTRA = 10,
        VERSATILE = 11
    }
}
