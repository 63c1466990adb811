/*
 * Holds the display values for an auto-calibration page: calibration state, speeds, steering
 * angle, turn direction, status, speed range, progress and the device header (model, serial
 * number, firmware). Every property raises a change notification through the base class when it is
 * assigned. The class itself talks to no device; callers push values in through the setters,
 * SetData and InitializeValues.
 */
using ShifterApp.Translation;
using System;

namespace Shifter.ViewModels
{
    class AutocalPageViewModel : TBBasePageViewModel
    {
        /// <summary>
        /// The field initializer runs once for each new instance, so every page starts showing the
        /// localized "engage" text as its state.
        /// </summary>
        private string _AutocalState =  ResourceLoader.Instance["engage"];
        private string _HardwareModel;
        private string _DeviceSerialNumber;
        private string _FWVersion;

        /// <summary>
        /// Nothing to set up here. The starting values come from the field initializer above and
        /// from InitializeValues.
        /// </summary>
        public AutocalPageViewModel()
        {
           
        }
        public string AutocalState
        {
            get
            {
                return _AutocalState;
            }
            set
            {
                _AutocalState = value; OnPropertyChanged("AutocalState");
            }
        }
        private string _Speed;
        public string Speed
        {
            get
            {
                return _Speed;
            }
            set
            {
                _Speed = value; OnPropertyChanged("Speed");
            }
        }
        private string _DesiredSpeed;
        public string DesiredSpeed
        {
            get
            {
                return _DesiredSpeed;
            }
            set
            {
                _DesiredSpeed = value; OnPropertyChanged("DesiredSpeed");
            }
        }
        private string _MeasuredSpeed;
        public string MeasuredSpeed
        {
            get
            {
                return _MeasuredSpeed;
            }
            set
            {
                _MeasuredSpeed = value; OnPropertyChanged("MeasuredSpeed");
            }
        }
        private string _MeasuredSteeringAngle;
        public string MeasuredSteeringAngle
        {
            get
            {
                return _MeasuredSteeringAngle;
            }
            set
            {
                _MeasuredSteeringAngle = value; OnPropertyChanged("MeasuredSteeringAngle");
            }
        }
        private string _TurnDirection;
        public string TurnDirection
        {
            get
            {
                return _TurnDirection;
            }
            set
            {
                _TurnDirection = value; OnPropertyChanged("TurnDirection");
            }
        }
        private string _Status;
        public string Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value; OnPropertyChanged("Status");
            }
        }

        private string _SpeedRange;
        public string SpeedRange
        {
            get
            {
                return _SpeedRange;
            }
            set
            {
                _SpeedRange = value; OnPropertyChanged("SpeedRange");
            }
        }
        /// <summary>
        /// Progress is the only numeric property; every other reading is held as a display string.
        /// </summary>
        private decimal _Progress;
        public decimal Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                _Progress = value; OnPropertyChanged("Progress");
            }
        }
        public string HardwareModel
        {
            get
            {
                return _HardwareModel;
            }
            set
            {
                _HardwareModel = value;
                OnPropertyChanged("HardwareModel");
            }
        }
        public string DeviceSerialNumber
        {
            get
            {
                return _DeviceSerialNumber;
            }
            set
            {
                _DeviceSerialNumber = value;
                OnPropertyChanged("DeviceSerialNumber");
            }
        }
        public string FWVersion
        {
            get
            {
                return _FWVersion;
            }
            set
            {
                _FWVersion = value;
                OnPropertyChanged("FWVersion");
            }
        }

        /// <summary>
        /// Copies the three header values, and each assignment raises its own change notification.
        /// </summary>
        public void SetData(string hardwareModel, string deviceSerialNumber, string fWVersion)
        {
            HardwareModel = hardwareModel;
            DeviceSerialNumber = deviceSerialNumber;
            FWVersion = fWVersion;
        }
        /// <summary>
        /// Resets the seven readings to "N/A". AutocalState, Progress and the three header fields
        /// are left unchanged, so a caller that needs those reset must assign them separately.
        /// </summary>
        public void InitializeValues()
        {
            Speed = "N/A";
            DesiredSpeed = "N/A";
            MeasuredSpeed = "N/A";
            MeasuredSteeringAngle = "N/A";
            TurnDirection = "N/A";
            Status = "N/A";
            SpeedRange = "N/A";
        }
    }
}
