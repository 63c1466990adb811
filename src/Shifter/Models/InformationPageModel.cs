using System.ComponentModel;

namespace Shifter.Models
{
    /// <summary>
    /// One row of an information list: a parameter title and its value. A new value is announced so
    /// the row refreshes.
    /// </summary>
    public class InformationPageModel : INotifyPropertyChanged
    {
        private string _Value;

        public string ParameterName { get; set; }

        public string Value
        {
            get => _Value;
            set
            {
                _Value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public InformationPageModel(string parameterName, string value)
        {
            ParameterName = parameterName;
            Value = value;
        }
    }
}
