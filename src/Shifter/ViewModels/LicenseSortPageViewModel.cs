/*
 * Holds the five sort options of a license sort page and keeps at most one of them marked as
 * selected. selectSortType flags the new option, unflags the previous one and re-inserts each
 * changed item at its own index so the list view redraws those rows. selectedIndex keeps the
 * position of the current choice between calls. populateSortList must run first, because
 * selectSortType looks items up by index.
 */
using Shifter.Models;
using ShifterApp.Translation;
using System;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;

namespace Shifter.ViewModels
{
    public class LicenseSortPageViewModel :TBBasePageViewModel
    {

        /// <summary>
        /// -1 means nothing has been chosen yet, so the first selectSortType has no previous item
        /// to unmark.
        /// </summary>
        int selectedIndex = -1;
        bool _isSelected;
        public ObservableCollection<LicenseSortModel> LicenseSortList { get; set; }

        LicenseSortModel _selectedItem;
        public LicenseSortModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The list view clears its selection (null) when the selected row is removed and
                // inserted again; the chosen option is kept then.
                if (value == null)
                    return;
                _selectedItem = value;
                selectSortType(value);
                OnPropertyChanged(nameof(SelectedItem));
            }
        }
        public LicenseSortPageViewModel()
        {
            LicenseSortList = new ObservableCollection<LicenseSortModel>();
        }

        /// <summary>
        /// Returns the index of the option whose text equals selectedSortOption and marks that
        /// option. Example: "Z-A" returns 1. If nothing matches, it returns 0 and marks nothing.
        /// The last three labels come from localized resources, so a match depends on the current
        /// language strings.
        /// </summary>
        public int populateSortList(String selectedSortOption)
        {
            LicenseSortList.Add(new LicenseSortModel("A-Z",false));
            LicenseSortList.Add(new LicenseSortModel("Z-A", false));
            LicenseSortList.Add(new LicenseSortModel(ResourceLoader.Instance["sort_by_expiry_date"], false));
            LicenseSortList.Add(new LicenseSortModel(ResourceLoader.Instance["sort_by_start_date"], false));
            LicenseSortList.Add(new LicenseSortModel(ResourceLoader.Instance["sort_by_recently_added"], false));
            foreach (LicenseSortModel sort in LicenseSortList)
            {
                if (sort.LicenseSortType.Equals(selectedSortOption))
                {
                    var index = LicenseSortList.IndexOf(sort);
                    selectSortType(sort);
                    return index;
                }
            }
            return 0;
        }

        /// <summary>
        /// Example: with A-Z chosen (index 0), choosing Z-A flags Z-A, unflags A-Z and re-inserts
        /// it at 0, sets selectedIndex to 1 and re-inserts Z-A at 1. Choosing the same option again
        /// skips the unmark step but still re-inserts the option.
        /// </summary>
        public void selectSortType(LicenseSortModel value)
        {
            value.setIsSelected(true);
            if (selectedIndex != -1)
            {
                LicenseSortModel prevValue = LicenseSortList[selectedIndex];
                if (!prevValue.LicenseSortType.Equals(value.LicenseSortType))
                {
                    prevValue.setIsSelected(false);
                    LicenseSortList.RemoveAt(selectedIndex);
                    LicenseSortList.Insert(selectedIndex, prevValue);
                }
            }
            selectedIndex = LicenseSortList.IndexOf(value);
            LicenseSortList.RemoveAt(selectedIndex);
            LicenseSortList.Insert(selectedIndex, value);
        }
    }
}
