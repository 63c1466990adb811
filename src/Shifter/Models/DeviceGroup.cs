/*
 * An observable list of device models with a Name, so bound views see each addition or removal.
 */
using System.Collections.ObjectModel;

namespace Shifter.Models
{
    public class DeviceGroup : ObservableCollection<DeviceModel>
    {
        public string Name { get; set; }
        public DeviceGroup(string Name)
        {
            this.Name = Name;
        }
    }
}
