/*
 * Backs a vehicle creation page with a new, empty Vehicle and VehicleModel plus an axle value.
 * Each is exposed through a property whose setter raises a change notification. The page lifecycle
 * hooks take no action.
 */
using Shifter.Database.Model;
using Shifter.Database;
using Shifter.Models;
using System.Runtime.CompilerServices;

namespace Shifter.ViewModels
{
    internal class VehicleCreationViewModel : TBBasePageViewModel
    {
        public const string TAG = "VehicleCreationViewModel";

        private Vehicle _NewVehicle;
        private VehicleModel _NewVehicleModel;

      
        private float _AxleValue;

        public Vehicle NewVehicle
        {
            get => _NewVehicle;
            set
            {
                _NewVehicle = value;
                OnPropertyChanged();
            }
        }

        public VehicleModel NewVehicleModel
        {
            get => _NewVehicleModel;
            set
            {
                _NewVehicleModel = value;
                OnPropertyChanged();
            }
        }

        public float AxleValue
        {
            get => _AxleValue;
            set
            {
                _AxleValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Both objects are created here, so the properties are non-null from the start.
        /// </summary>
        public VehicleCreationViewModel()
        {
            NewVehicle = new Vehicle();
            NewVehicleModel = new VehicleModel();
            
        }

  
        public void PageAppearing() { }

        public void PageDisappearing() { }
    }
}
