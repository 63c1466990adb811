/*
 * Shows the hardware model, serial number and firmware version on a licenses page and connects the
 * page to the shared LicensePacketParser while it is visible. PageAppearing registers this model's
 * response and progress delegates with the parser, and PageDisappearing clears both. As a result,
 * parser callbacks reach this model only between those two calls. A response the parser reports as
 * processed dismisses the progress indicator.
 */
using Microsoft.Maui.Controls;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Parser;
using Shifter.Util;
using ShifterApp.Translation;
using System.Dynamic;

namespace Shifter.ViewModels
{
    class LicensesPageViewModel : TBBasePageViewModel
    {
        LicenseModel _SelectedLicense;

        string _HardwareModel;
        string _DeviceSerialNumber;
        string _FWVersion;

        delegate void TSIPResponseDelegate(bool processedPacket);
        /// <summary>
        /// Created once in the constructor and reused by every PageAppearing call.
        /// </summary>
        TSIPResponseDelegate tsipResponseDelegate;

        public LicensesPageViewModel()
        {
            tsipResponseDelegate = new TSIPResponseDelegate(DecodeTSIPResponse);
        }

        public LicenseModel SelectedLicense
        {
            get => _SelectedLicense;
            // Raises a change notification and calls LicenseClicked for any non-null value, even
            // one equal to the current license.
            set
            {
                _SelectedLicense = value;
                OnPropertyChanged(nameof(SelectedLicense));
                if(_SelectedLicense != null)
                {
                    LicenseClicked();
                }
            }
        }

        void LicenseClicked()
        {
            
        }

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
        /// <summary>
        /// Assigns through the properties so each field raises its own change notification.
        /// </summary>
        public void SetData(string hardwareModel, string deviceSerialNumber, string fWVersion)
        {
            HardwareModel = hardwareModel;
            DeviceSerialNumber = deviceSerialNumber;
            FWVersion = fWVersion;
        }

        public void PageAppearing()
        {
            LicensePacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
            LicensePacketParser.Instance.SetProgressDelegate(progressDelegate);
        }

        public void PageDisappearing()
        {
            LicensePacketParser.Instance.SetTSIPResponseDecoderDelegate(null);
            LicensePacketParser.Instance.SetProgressDelegate(null);
        }

        /// <summary>
        /// A false result leaves the progress indicator showing.
        /// </summary>
        void DecodeTSIPResponse(bool processedPacket)
        {
            if (processedPacket)
            {
                DismissProgress();
            }
        }

        /// <summary>
        /// Registers only progressDelegate and leaves the parser's response delegate unchanged.
        /// </summary>
        public void setProgressDelegate()
        {
            LicensePacketParser.Instance.SetProgressDelegate(progressDelegate);
        }
    }
}
