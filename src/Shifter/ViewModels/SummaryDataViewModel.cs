/*
 * Holds device identification fields and a list of summary categories for a summary page.
 * SummaryDataListChanged merges each batch into SummaryDataList, replacing an entry of the same
 * category or appending a new one, and then dismisses progress. An empty batch instead dismisses
 * progress and shows a "no summary data" alert. SetData fills the three identification properties,
 * each of which raises its own change notification.
 */
using Shifter.Models;
using Shifter.Parser;
using Shifter.Util;
using ShifterApp.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Shifter.ViewModels
{
    class SummaryDataViewModel : TBBasePageViewModel
    {
        string _HardwareModel;
        string _DeviceSerialNumber;
        string _FWVersion;
        public ObservableCollection<SummaryDataModel> SummaryDataList { get; set; }

        public string HardwareModel
        {
            get => _HardwareModel;
            set
            {
                _HardwareModel = value;
                OnPropertyChanged(nameof(HardwareModel));
            }
        }

        public string DeviceSerialNumber
        {
            get => _DeviceSerialNumber;
            set
            {
                _DeviceSerialNumber = value;
                OnPropertyChanged(nameof(DeviceSerialNumber));
            }
        }
        
        public string FWVersion
        {
            get => _FWVersion;
            set
            {
                _FWVersion = value;
                OnPropertyChanged(nameof(FWVersion));
            }
        }
        public SummaryDataViewModel()
        {
            SummaryDataList = new ObservableCollection<SummaryDataModel>();
        }

        /// <summary>
        /// Example: a list [A, B] with batch [B', C] becomes [A, B', C]. A replaced entry is
        /// appended at the end instead of keeping its old position.
        /// </summary>
        public void SummaryDataListChanged(List<SummaryDataModel> summaryDataModels)
        {
            if (summaryDataModels.Count != 0)
            {
                foreach(SummaryDataModel model in summaryDataModels)
                {
                    foreach (SummaryDataModel dataModel in SummaryDataList)
                    {
                        if (model.Category.Equals(dataModel.Category))
                        {
                            SummaryDataList.Remove(dataModel);
                            // Only the first entry with a matching category is removed. The break
                            // also stops the foreach from going on over the collection it has just
                            // changed.
                            break;
                        }
                    }
                    SummaryDataList.Add(model);
                }
                // Raised once after the whole batch, on top of the collection events from each
                // Remove and Add.
                OnPropertyChanged(nameof(SummaryDataList));
                DismissProgress();
            }
            else
            {
                DismissProgress();
                AlertUtil.Instance.DisplayAlert(ResourceLoader.Instance["alert"], ResourceLoader.Instance["no_summary_data"], ResourceLoader.Instance["Ok"], null);
            }
        }

        public void SetData(string hardwareModel, string deviceSerialNumber, string fWVersion)
        {
            HardwareModel = hardwareModel;
            DeviceSerialNumber = deviceSerialNumber;
            FWVersion = fWVersion;
        }
    }
}
