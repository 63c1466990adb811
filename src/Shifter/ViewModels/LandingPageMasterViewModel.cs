/*
 * Builds the landing page side menu by filling MenuItems with entries that each pair a localized
 * title from ResourceLoader and a font icon with the page type to open. It also copies the action
 * bar height from App. All values are set once, in the constructor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Shifter.Models;
using Shifter.Util;
using Shifter.Views;
using ShifterApp.Translation;

namespace Shifter.ViewModels
{
    /// <summary>
    /// Landing page master view model
    /// </summary>
    class LandingPageMasterViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Its setter raises no PropertyChanged, so bindings only see changes made through the
        /// collection's own Add and Remove notifications.
        /// </summary>
        public ObservableCollection<LandingPageMenuItem> MenuItems { get; set; }
        public double ActionBarHeight { get; set; }

        //Landing page master view model constructor
        public LandingPageMasterViewModel()
        {
            MenuItems = new ObservableCollection<LandingPageMenuItem>();
            // Copies the value once at construction, so later changes to App.ActionBarHeight are
            // not picked up here.
            ActionBarHeight = App.ActionBarHeight;
            // Titles are looked up once, so they keep the language in effect when the view model
            // was created.
            var devicesString = ResourceLoader.Instance["devices"];
            var beaconString = ResourceLoader.Instance["beacon"];
            var aboutString = ResourceLoader.Instance["About"];
            var logoutString = ResourceLoader.Instance["Logout"];
            //Adding menu items to MenuItems.
            MenuItems.Add(new LandingPageMenuItem
            {
                Id = 1,
                FontIcon = TabsFontIconSymbols.Device,
                Title = devicesString,
                TargetType = typeof(DeviceListPage)
            });

            MenuItems.Add(new LandingPageMenuItem
            {
                Id = 2,
                FontIcon = TabsFontIconSymbols.BeaconDevice,
                Title = beaconString,
                TargetType = typeof(BeaconDetailsPage)
            });

            // Ids are 1, 2 and 4, so an Id is not the item's index in MenuItems.
            MenuItems.Add(new LandingPageMenuItem()
            {
                Id = 4,
                FontIcon =TabsFontIconSymbols.Info,
                Title = aboutString,
                TargetType = typeof(AboutPage)
            });
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // With no subscriber, the method returns without creating event args.
            if (PropertyChanged == null)
                return;

            PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
