using System.ComponentModel;
using Shifter.Util;

namespace Shifter.Models
{
    /// <summary>
    /// An action row of the device details page; Id tells which page the row opens. A change of
    /// IsEnabled is announced so the row's colour follows it.
    /// </summary>
    public class DeviceDetailActionModel : INotifyPropertyChanged
    {
        private bool _IsEnabled;

        public int Id { get; set; }
        public TabsFontIconSymbols FontIcon { get; set; }
        public string FeatureName { get; set; }

        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                _IsEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DeviceDetailActionModel(int id, TabsFontIconSymbols fontIcon, string featureName, bool isEnabled)
        {
            Id = id;
            FontIcon = fontIcon;
            FeatureName = featureName;
            IsEnabled = isEnabled;
        }
    }
}
