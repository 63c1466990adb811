/*
 * Holds the checkable list of license types for a filter page and turns the checked ones into
 * filter strings. SetLicenseTypeList fills the list once and pre-checks the entries found in the
 * caller's current filters. GetAppliedFilters then appends the LicenseType of each checked entry
 * to SelectedFiltersList and returns that same collection, which GetAppliedFiltersList also
 * returns.
 */
using Shifter.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Shifter.ViewModels
{
    public class LicenseFilterPageViewModel:TBBasePageViewModel
    {
        public ObservableCollection<LicenseTypeModel> LicenseTypeList { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        public ObservableCollection<string> SelectedFiltersList;

        public LicenseFilterPageViewModel()
        {
            LicenseTypeList = new ObservableCollection<LicenseTypeModel>();
            SelectedFiltersList = new ObservableCollection<string>();
        }

        
        /// <summary>
        /// SelectedFiltersList is not cleared here, so each call appends the checked types after
        /// any that are already present.
        /// </summary>
        public ObservableCollection<string> GetAppliedFilters()
        {
            foreach (LicenseTypeModel filter in LicenseTypeList)
            {
                if (filter.IsSelected)
                {
                    SelectedFiltersList.Add(filter.LicenseType);
                }
            }
            return SelectedFiltersList;
        }


        public ObservableCollection<string> GetAppliedFiltersList()
        {
            return SelectedFiltersList;
        }
        /// <summary>
        /// Runs only while LicenseTypeList is empty, so later calls keep the existing check states.
        /// A null in selectedFilter checks the "None" entry. Example: types ["None", "A"] with
        /// selectedFilter [null] gives None checked and A unchecked.
        /// </summary>
        public void SetLicenseTypeList(IList<string> licenseTypeList, List<string> selectedFilter)
        {
            if (LicenseTypeList.Count == 0)
            {
                foreach (string license in licenseTypeList)
                {
                    if (selectedFilter.Contains(null) && license.Equals("None"))
                    {
                        LicenseTypeList.Add(new LicenseTypeModel(license, true));
                    }
                    else if (selectedFilter.Contains(license))
                    {
                        LicenseTypeList.Add(new LicenseTypeModel(license, true));
                    }
                    else
                    {
                        LicenseTypeList.Add(new LicenseTypeModel(license, false));
                    }
                }
            }
        }
    }
}
