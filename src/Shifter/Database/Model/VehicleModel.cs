/*
 * Keeps one catalogue selection as bindable state. Every setter stores the value in its backing
 * field and then raises PropertyChanged with that property's name. Bindings such as the summary
 * page's NewVehicleModel paths then re-read the member.
 */
using System.ComponentModel;

namespace Shifter.Database.Model
{
    /// <summary>
    /// The catalogue entry a vehicle is built from: type, make, series, model, option and autopilot
    /// platform. A null member has not been chosen yet. Each change is announced so bound labels
    /// follow it.
    /// </summary>
    public class VehicleModel : INotifyPropertyChanged
    {
        VehicleType? _Type;
        Manufacturer? _VehicleMake;
        /// <summary>
        /// Unlike the other members this field is not declared nullable; Model is a plain string.
        /// </summary>
        VehicleSeries _VehicleSeries;
        string _Model;
        VehicleOption? _VehicleOptions;
        AutopilotPlatformOptions? _AutopilotPlatformOptions;
        VehicleSubType? _VehicleSubType;

        public VehicleType? Type
        {
            get { return _Type; }
            // The event is raised on every assignment, including one that repeats the current
            // value, so listeners refresh even when nothing changed.
            set { _Type = value; NotifyPropertyChanged("Type"); }
        }

        public Manufacturer? VehicleMake
        {
            get { return _VehicleMake; }
            set { _VehicleMake = value; NotifyPropertyChanged("VehicleMake"); }
        }

        public VehicleSeries VehicleSeries
        {
            get { return _VehicleSeries; }
            set { _VehicleSeries = value; NotifyPropertyChanged("VehicleSeries"); }
        }

        public string Model
        {
            get { return _Model; }
            set { _Model = value; NotifyPropertyChanged("Model"); }
        }

        public VehicleOption? VehicleOptions
        {
            get { return _VehicleOptions; }
            set { _VehicleOptions = value; NotifyPropertyChanged("VehicleOptions"); }
        }

        public AutopilotPlatformOptions? AutopilotPlatformOptions
        {
            get { return _AutopilotPlatformOptions; }
            set { _AutopilotPlatformOptions = value; NotifyPropertyChanged("AutopilotPlatformOptions"); }
        }

        public VehicleSubType? VehicleSubType
        {
            get { return _VehicleSubType; }
            set { _VehicleSubType = value; NotifyPropertyChanged("VehicleSubType"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter passes a literal name that must match its property exactly; a misspelt name
        /// raises the event but no binding refreshes.
        /// </summary>
        void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the null-conditional call skips raising, so setting properties
            // before anything binds is harmless.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
