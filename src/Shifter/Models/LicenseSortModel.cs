/*
 * A selectable license sort option; the constructor and setIsSelected both just write IsSelected,
 * which defaults to false.
 */
namespace Shifter.Models
{
    public class LicenseSortModel
    {  
        public string LicenseSortType { get; set; }

        public bool IsSelected { get; set; } = false;

        public LicenseSortModel(string licenseSortType, bool isOptionSelected = false)
        {
            LicenseSortType = licenseSortType;
            IsSelected = isOptionSelected;
        }

        public void setIsSelected(bool isSelected)
        {
            IsSelected = isSelected;
        }
    }
}
