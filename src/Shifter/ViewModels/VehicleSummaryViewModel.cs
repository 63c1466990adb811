/*
 * Holds the vehicle shown on the summary page together with its looked-up model for binding.
 * UpdateVehicle fills both, and each property setter raises its own change notification.
 */
using Shifter.Database.Model;
using ShifterApp.Helpers;
using Shifter.Models;
using Shifter.DependencyInterface;

namespace Shifter.ViewModels
{
    internal class VehicleSummaryViewModel : TBBasePageViewModel 
    {
        public static string TAG = "VehicleSumamryPageViewModel";

        public Vehicle NewVehicle
        {
            get
            {
                return _NewVehicle;
            }
            set
            {
                _NewVehicle = value;
                OnPropertyChanged("NewVehicle");
            }
        }

        public VehicleModel NewVehicleModel
        {
            get
            {
                return _NewVehicleModel;
            }
            set
            {
                _NewVehicleModel = value;
                OnPropertyChanged("NewVehicleModel");
            }
        }

        public float AxleValue
        {
            get
            {
                return _AxleValue;
            }
            set
            {
                _AxleValue = value;
                OnPropertyChanged("AxleValue");
            }
        }

        public VehicleSummaryViewModel()
        {
        }

        private Vehicle _NewVehicle;
        private VehicleModel _NewVehicleModel;
        private float _AxleValue;

        /// <summary>
        /// NewVehicle is assigned before the model lookup. If no model matches the ModelId, the
        /// second log line throws when it reads NewVehicleModel.Model, leaving NewVehicle already
        /// set.
        /// </summary>
        public void UpdateVehicle(Vehicle vehicle)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Update vehicle called model id" + vehicle.ModelId);
            NewVehicle = vehicle;
            NewVehicleModel = Vehicle.GetVehicleModel(vehicle.ModelId);
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Get Vehicle Model name" + NewVehicleModel.Model);
        }
    }
}
