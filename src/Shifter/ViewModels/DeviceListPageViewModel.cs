/*
 * Builds the grouped device list for a device-selection page from three groups handed out by the
 * Bluetooth and UART managers: paired Bluetooth devices, discovered Bluetooth devices and UART
 * devices. A group is placed in MasterDevicesList only while it has members, with paired first,
 * discovered second and UART last. Any change to a group runs DeviceListChanged, which places the
 * groups again and works out which of three panels to show: the list, a no-devices message or a
 * Bluetooth-off message. Selecting a device registers it with the connection service, shows a
 * progress message and starts a connection for Bluetooth devices.
 */
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Parser;
using Shifter.Tsip;
using Shifter.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ShifterApp.Helpers;
using Microsoft.Maui.Controls;
using ShifterApp.Translation;

namespace Shifter.ViewModels
{
    class DeviceListPageViewModel : TBBasePageViewModel
    {
        /// <summary>
        /// The three groups are fetched once in the constructor and kept by reference, and the
        /// Contains, Add and Remove calls on MasterDevicesList below look them up by these same
        /// objects.
        /// </summary>
        DeviceGroup PairedDevicesList;
        DeviceGroup DevicesFoundList;
        DeviceGroup UARTDevices;
        ICommand TurnOnCommand;

        DeviceModel _SelectedDevice;
        public ObservableCollection<DeviceGroup> MasterDevicesList { get; set; }

        public bool BluetoothDisabledVisibility { get; set; }
        public bool NoDevicesFoundVisibility { get; set; }
        public bool DevicesListVisibility { get; set; }
        /// <summary>
        /// Set while a selection is being handled, so a second selection made before
        /// ListItemClicked finishes is ignored; ListItemClicked clears it again.
        /// </summary>
        bool IsBusy;
        public DeviceListPageViewModel()
        {
            IsBusy = false;
            MasterDevicesList = new ObservableCollection<DeviceGroup>();
            PairedDevicesList = ServiceHelper.GetService<IBluetoothManager>().GetPairedDevices();
            DevicesFoundList = ServiceHelper.GetService<IBluetoothManager>().GetDevicesFound();
            UARTDevices = ServiceHelper.GetService<IUARTManager>().GetUARTDevices();

            // With all three groups subscribed, any CollectionChanged a group raises reruns
            // DevicesListViewUpdated. This includes changes made by the managers and the Clear
            // calls in this class.
            PairedDevicesList.CollectionChanged += DeviceListChanged;
            DevicesFoundList.CollectionChanged += DeviceListChanged;
            UARTDevices.CollectionChanged += DeviceListChanged;
            TurnOnCommand = new Command(TurnOnBluetooth);
            // Until the first DevicesListViewUpdated, the list panel is shown and both message
            // panels are hidden.
            DevicesListVisibility = true;
            NoDevicesFoundVisibility = false;
            BluetoothDisabledVisibility = false;
        }

        void DeviceListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            DevicesListViewUpdated();
        }

        public DeviceModel SelectedDevice
        {
            get => _SelectedDevice;
            // The setter acts only on a new value, so choosing the same device again does nothing.
            // Setting null stores it, but OnListItemClicked then returns early.
            set
            {
                if (value != _SelectedDevice)
                {
                    _SelectedDevice = value;
                    OnPropertyChanged(nameof(SelectedDevice));
                    OnListItemClicked();
                }
            }
        }
        void OnListItemClicked()
        {
            if (SelectedDevice == null)
                return;
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            ListItemClicked();
        }

        void TurnOnBluetooth()
        {
            ServiceHelper.GetService<IBluetoothManager>().TurnOnBluetooth();
        }

        /// <summary>
        /// With Bluetooth on, asks the manager to refill the paired group and appends the group to
        /// the master list if it has members and is not already there. With Bluetooth off, it
        /// empties the group, and that Clear also reruns the change handler.
        /// </summary>
        public void UpdatePairedDevicesList()
        {
            if (ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn())
            {
                ServiceHelper.GetService<IBluetoothManager>().RefreshPairedDevices();
                if (PairedDevicesList.Count > 0 && !MasterDevicesList.Contains(PairedDevicesList))
                {
                    MasterDevicesList.Add(PairedDevicesList);
                }
            }
            else
            {
                PairedDevicesList.Clear();
                OnPropertyChanged("MasterDevicesList");
            }
        }

        /// <summary>
        /// For each paired device, finds the first discovered device with the same MAC address and
        /// removes it from the discovered group, so the device is listed only under paired.
        /// Example: paired A and B, discovered B and C, leaves discovered holding only C. Each
        /// removal raises CollectionChanged and reruns DevicesListViewUpdated.
        /// </summary>
        void RemoveDuplicateDevices()
        {   
            bool isDuplicate = false;
            DeviceModel deviceFound = null;
            foreach (DeviceModel devicePaired in PairedDevicesList)
            {
                foreach (DeviceModel discoveredDevice in DevicesFoundList)
                {
                    if (devicePaired.GetMacAddress().Equals(discoveredDevice.GetMacAddress()))
                    {
                        isDuplicate = true;
                        deviceFound = discoveredDevice;
                        break;
                    }
                }
                if (isDuplicate && DevicesFoundList.Contains(deviceFound))
                {
                    DevicesFoundList.Remove(deviceFound);
                    isDuplicate = false;
                }
            }
        }

        /// <summary>
        /// Takes the UART group out of the master list, empties it and asks the manager for UART
        /// devices again, then puts the group back at the end if it has members.
        /// </summary>
        void UpdateUARTDevices()
        {   
            if (MasterDevicesList.Contains(UARTDevices))
            {
                MasterDevicesList.Remove(UARTDevices);
            }

            UARTDevices.Clear();

            // The returned group is not stored. The count check below reads the UARTDevices field,
            // so it sees devices only if this call refills that same group object.
            ServiceHelper.GetService<IUARTManager>().GetUARTDevices();

            if ((UARTDevices.Count > 0) && !MasterDevicesList.Contains(UARTDevices))
            {
                MasterDevicesList.Add(UARTDevices);
            }
        }

        /// <summary>
        /// Refreshes the discovered group, or empties it when Bluetooth is off, then rebuilds the
        /// UART group in every case.
        /// </summary>
        void UpdateUnPairedDevicesList()
        {
            if (ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn())
            {
                ServiceHelper.GetService<IBluetoothManager>().RefreshDevicesFound();
            }
            else
            {
                DevicesFoundList.Clear();
            }

            UpdateUARTDevices();
            OnPropertyChanged("MasterDevicesList");
        }

        /// <summary>
        /// Removes duplicates first, then places the discovered group. If the master list is empty,
        /// the group becomes the only entry. With one group whose Name matches the localized
        /// "paired" text (ignoring case), it is appended after that group. With one other group,
        /// such as UART, it is inserted before it. With two or more groups, it goes to index 1.
        /// DevicesListViewUpdated then checks the placement again and updates the panels.
        /// </summary>
        public void UpdateDeviceFoundListInMasterList()
        {
            RemoveDuplicateDevices();
            if (DevicesFoundList.Count > 0 && !MasterDevicesList.Contains(DevicesFoundList))
            {
                if (MasterDevicesList.Count == 0)
                {
                    MasterDevicesList.Add(DevicesFoundList);
                }
                else if (MasterDevicesList.Count == 1)
                {   
                    if(ResourceLoader.Instance["paired"].Equals(MasterDevicesList.ElementAt(0).Name, StringComparison.OrdinalIgnoreCase))
                    {
                        MasterDevicesList.Add(DevicesFoundList);
                    }
                    else
                    {
                        MasterDevicesList.Insert(0, DevicesFoundList);
                    }
                }
                else
                {                    
                    MasterDevicesList.Insert(1, DevicesFoundList);
                }
                
            }
            DevicesListViewUpdated();
        }

        /// <summary>
        /// Exactly one of the three flags ends up true. The Bluetooth-off panel is shown only when
        /// Bluetooth is supported, switched off and all three groups are empty. Example: Bluetooth
        /// off with two UART devices gives a count of 2, so the list is shown. The flags are plain
        /// auto-properties, so the three change notifications at the end are what update the view.
        /// </summary>
        public void DevicesListViewUpdated()
        {
            UpdateMasterDevicesList();
            if (ServiceHelper.GetService<IBluetoothManager>().IsBluetoothSupported() && !ServiceHelper.GetService<IBluetoothManager>().IsBluetoothOn() && GetDevicesCount() == 0)
            {
                DevicesListVisibility = false;
                NoDevicesFoundVisibility = false;
                BluetoothDisabledVisibility = true;
            }
            else if (GetDevicesCount() > 0)
            {
                DevicesListVisibility = true;
                NoDevicesFoundVisibility = false;
                BluetoothDisabledVisibility = false;
            }
            else
            {
                DevicesListVisibility = false;
                NoDevicesFoundVisibility = true;
                BluetoothDisabledVisibility = false;
            }
            OnPropertyChanged("DevicesListVisibility");
            OnPropertyChanged("NoDevicesFoundVisibility");
            OnPropertyChanged("BluetoothDisabledVisibility");
        }
        /// <summary>
        /// Syncs the master list with the group counts. Empty groups are removed. A non-empty group
        /// that is missing is inserted: paired at index 0, discovered by the same rules as
        /// UpdateDeviceFoundListInMasterList, and UART at the end. Groups already present are never
        /// moved.
        /// </summary>
        void UpdateMasterDevicesList()
        {
            if (PairedDevicesList.Count == 0 && MasterDevicesList.Contains(PairedDevicesList))
            {
                MasterDevicesList.Remove(PairedDevicesList);
            }
            if (PairedDevicesList.Count > 0 && !MasterDevicesList.Contains(PairedDevicesList))
            {
                if (MasterDevicesList.Count == 0)
                {
                    MasterDevicesList.Add(PairedDevicesList);
                }
                else
                {
                    MasterDevicesList.Insert(0, PairedDevicesList);
                }
            }

            if (DevicesFoundList.Count == 0 && MasterDevicesList.Contains(DevicesFoundList))
            {
                MasterDevicesList.Remove(DevicesFoundList);
            }
            if (DevicesFoundList.Count > 0 && !MasterDevicesList.Contains(DevicesFoundList))
            {
                if(MasterDevicesList.Count == 0)
                {
                    MasterDevicesList.Add(DevicesFoundList);
                }
                else if(MasterDevicesList.Count == 1)
                {
                    if(ResourceLoader.Instance["paired"].Equals(MasterDevicesList.ElementAt(0).Name, StringComparison.OrdinalIgnoreCase))
                    {
                        MasterDevicesList.Add(DevicesFoundList);
                    }
                    else
                    {
                        MasterDevicesList.Insert(0, DevicesFoundList);
                    }
                }
                else
                {
                    MasterDevicesList.Insert(1, DevicesFoundList);
                }
            }

            // The ?. makes both UART conditions false when UARTDevices is null, so nothing is
            // removed or added then.
            if(UARTDevices?.Count == 0 && MasterDevicesList.Contains(UARTDevices))
            {
                MasterDevicesList.Remove(UARTDevices);
            }
            if(UARTDevices?.Count > 0 && !MasterDevicesList.Contains(UARTDevices))
            {
                MasterDevicesList.Add(UARTDevices);
            }
        }

        /// <summary>
        /// Empties the master list and both Bluetooth groups, then rebuilds paired before
        /// discovered so the paired group is added first. Groups that fill up later are placed by
        /// the change handler as their CollectionChanged events arrive.
        /// </summary>
        public void RefreshDevicesList()
        {    
            MasterDevicesList.Clear();
            PairedDevicesList.Clear();
            DevicesFoundList.Clear();
            UpdatePairedDevicesList();
            UpdateUnPairedDevicesList();
            OnPropertyChanged("MasterDevicesList");
        }

        /// <summary>
        /// Counts devices in all three groups, whether or not each group is currently in the master
        /// list.
        /// </summary>
        public int GetDevicesCount()
        {
            return PairedDevicesList.Count + DevicesFoundList.Count + UARTDevices.Count;
        }

        /// <summary>
        /// The device is registered with the connection service before any connect call. Only
        /// Bluetooth devices get a ConnectToDevice call; other device types are only registered.
        /// IsBusy is cleared as soon as ConnectToDevice returns.
        /// </summary>
        void ListItemClicked()
        {    
            ServiceHelper.GetService<IConnection>().SetSelectedDevice(_SelectedDevice);
            ShowProgress(ResourceLoader.Instance["waiting_for_response"], false);
            if (_SelectedDevice.DeviceType == DeviceType.BLUETOOTH_DEVICE)
            {
                ServiceHelper.GetService<IBluetoothManager>().ConnectToDevice(_SelectedDevice);
            }
    
            IsBusy = false;
        }
        /// <summary>
        /// Bound by the view; runs the manager's TurnOnBluetooth.
        /// </summary>
        public ICommand TurnOnBluetoothCommand
        {
            get { return TurnOnCommand; }
        }
    }
}
