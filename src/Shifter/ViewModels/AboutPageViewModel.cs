/*
 * Backs an about page: when the page appears, PageAppearing fills in a version string and decides
 * whether log emailing is offered, and each property setter raises PropertyChanged so bound
 * controls refresh.
 */
using System;
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;

namespace Shifter.ViewModels
{
   public class AboutPageViewModel : INotifyPropertyChanged
    {
        public string _AppVersion;
        public string AppVersion
        {
            get { return _AppVersion; }
            set { _AppVersion = value; OnPropertyChanged("AppVersion"); }
        }

        public bool _CanEmailLog;
        public bool CanEmailLog
        {
            get { return _CanEmailLog; }
            set { _CanEmailLog = value; OnPropertyChanged("CanEmailLog"); }
        }

        public AboutPageViewModel()
        {
        }

        public void PageAppearing()
        {
            // Joins version and build with a dot, so version 1.4 and build 27 give 1.4.27.
            AppVersion = VersionTracking.CurrentVersion + "." + VersionTracking.CurrentBuild;

            // Equals here is case-sensitive; on a device whose manufacturer matches, CanEmailLog
            // keeps its earlier value, which is false on a new instance.
            if (!DeviceInfo.Manufacturer.Equals("Trimble"))
            {
                CanEmailLog = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }
    }
}
