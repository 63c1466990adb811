/*
 * A selectable license type filter: a type label and whether that filter is chosen, both set at
 * construction.
 */
namespace Shifter.Models
{
    public class LicenseTypeModel
    {
        public string LicenseType { get; set; }

        public bool IsSelected { get; set; }

        public LicenseTypeModel(string licenseType, bool isFilterSelected)
        {
            LicenseType = licenseType;
            IsSelected = isFilterSelected;
        }
    }
}
