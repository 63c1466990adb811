/*
 * Shows a beacon's details and configuration on two tabs and sends the user's changes to the
 * beacon helper from DependencyService. Beacon readings arrive as a key/value dictionary through
 * BeaconInfoListChanged, which the helper calls only after PageBroughtToTop has registered it. The
 * first reading fills the pickers. Each reading then sets the pickers and power switch from the
 * beacon's values. Picker and switch events compare the chosen values with the last reading; this
 * shows the change labels and picks the helper operation ("Configure", "Beacon On"/"Beacon Off",
 * or "Read Status"). PagePoppedFromStack undoes the registration and disconnects the device.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Shifter.DependencyInterface;
using System;
using Shifter.Util;
using Shifter.ViewModels;

namespace Shifter.Views
{
    /// <summary>
    /// Receives one beacon reading as string keys and values. The page reads "powermode",
    /// "advinterval", "accrmsinterval", "accminmaxinterval", "accOdr", "accFs" and "txpower" from
    /// it, so each reading must hold all seven.
    /// </summary>
    public delegate void BeaconInfoDelegate(IDictionary<string, string> beaconInfo);
    /// <summary>
    /// Receives the NFC on/off state from the beacon helper; the constructor registers
    /// NFCStateChanged through it.
    /// </summary>
    public delegate void NFCStateDelegate(bool isNFCOn);

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeaconDetailsPage : TBBasePage
    {

        #region Variables

        /// <summary>
        /// Each option array fills its picker in order, so a picker index equals the array index.
        /// Preloads maps a beacon value back with Array.IndexOf; for example, an advinterval of
        /// "1000" selects index 3, and a value not in the array gives -1.
        /// </summary>
        private static readonly int[] TX_POWER_OPTIONS_DBM = { -40, -20, -16, -12, -8, -4, 0, 3, 4 };
        private static readonly int[] ADV_INT_OPTIONS_MS = { 100, 250, 500, 1000, 1500, 2000, 5000, 10000 };
        private static readonly int[] ACC_RMS_INTERVAL_OPTIONS_S = { 1, 2, 5, 10, 30, 60 };
        private static readonly int[] ACC_MINMAX_INTERVAL_OPTIONS_S = { 1, 2, 5, 10, 30, 60 };
        private static readonly int[] ACC_ODR_OPTIONS_HZ = { 1, 10, 25, 50, 100, 200, 400 };
        private static readonly int[] ACC_FS_OPTIONS_G = { 2, 4, 8, 16 };

        string timestamp => (DateTime.Now.ToShortTimeString() + "  " + DateTime.Now.ToShortDateString() + "  ");

        /// <summary>
        /// The last reading from the beacon. It is null until the first reading arrives, and
        /// UpdateUI and UpdatePowerUI skip the comparison while it is null.
        /// </summary>
        private IDictionary<string, string> _BeaconInfo;

        /// <summary>
        /// The last picked or loaded value for each setting, kept as the picker's string. Null
        /// means nothing has been picked or loaded yet, and a null value never counts as a change.
        /// </summary>
        private string txPower; 
        private string advInterval;
        private string rmsInterval;
        private string minmaxInterval;
        private string meterOdr; 
        private string meterFs;

        /// <summary>
        /// Kept in a field so the same delegate instance is registered each time the page comes to
        /// the top.
        /// </summary>
        private BeaconInfoDelegate beaconInfoDelegate;
        private NFCStateDelegate nfcStateDelegate;

        /// <summary>
        /// Set by the first reading and reset when the page is popped. It decides whether the
        /// pickers get filled and whether the no-result label or a tab layout is shown.
        /// </summary>
        private bool isDataLoaded = false;

        private enum SelectedTab { 
            DETAILS,
            CONFIGURATION
        }

        SelectedTab selectedTab = SelectedTab.DETAILS;


        #endregion


        #region Constructor

        /// <summary>
        /// NFC is set up and its delegate registered right away. The beacon-info delegate is only
        /// created here and is not registered until PageBroughtToTop. The Details tab starts
        /// visible, and both change labels start hidden.
        /// </summary>
        public BeaconDetailsPage()
           
        {
            InitializeComponent();
            
            DependencyService.Get<IBeaconHelper>().InitializeNFCManager();
            nfcStateDelegate = new NFCStateDelegate(NFCStateChanged);
            DependencyService.Get<IBeaconHelper>().SetNFCStateDelegate(nfcStateDelegate);
            beaconInfoDelegate = new BeaconInfoDelegate(BeaconInfoListChanged);

            DetailsDataLayout.IsVisible = true;
            ConfigDataLayout.IsVisible = false;

            SetConfigLabel.IsVisible = false;
            SetpowerLabel.IsVisible = false;
        }

        #endregion

        #region Operations methods


        /// <summary>
        /// Called by the helper when NFC changes state; it shows the enable prompt only when NFC
        /// was turned off.
        /// </summary>
        private void NFCStateChanged(bool isNFCOn)
        {
            if (!isNFCOn)
            {
                DependencyService.Get<IBeaconHelper>().ShowNFCEnableAlert();
            }

        }

        /// <summary>
        /// Returns false only when the device supports NFC and NFC is off, after showing the enable
        /// prompt. Devices without NFC return true.
        /// </summary>
        private bool CheckNFCState()
        {
            if (DependencyService.Get<IBeaconHelper>().IsNFCSupported())
            {
                if (!DependencyService.Get<IBeaconHelper>().IsNFCOn())
                {
                    DependencyService.Get<IBeaconHelper>().ShowNFCEnableAlert();
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Picker Methods

        /// <summary>
        /// Turning the power switch rechecks whether it now differs from the beacon's reported
        /// power mode.
        /// </summary>
        void OnOperationToggled(object sender, ToggledEventArgs e)
        {
            UpdatePowerUI();
        }


        /// <summary>
        /// Clears the pickers before adding items so the same value is never listed twice. The
        /// change handlers are attached only after the items are in, so filling the lists does not
        /// fire them.
        /// </summary>
        void InitPickerValues()
        {
            TransmitPicker.Items.Clear();
            AdvIntervalPicker.Items.Clear();
            RMSPicker.Items.Clear();
            MinMaxPicker.Items.Clear();
            ODRPicker.Items.Clear();
            FSPicker.Items.Clear();

            for (int i = 0; i < TX_POWER_OPTIONS_DBM.Length; i++)
            {
                TransmitPicker.Items.Add(Convert.ToString(TX_POWER_OPTIONS_DBM[i]));
            }

            for (int i = 0; i < ADV_INT_OPTIONS_MS.Length; i++)
            {
                AdvIntervalPicker.Items.Add(Convert.ToString(ADV_INT_OPTIONS_MS[i]));
            }

            for (int i = 0; i < ACC_RMS_INTERVAL_OPTIONS_S.Length; i++)
            {
                RMSPicker.Items.Add(Convert.ToString(ACC_RMS_INTERVAL_OPTIONS_S[i]));
            }

            for (int i = 0; i < ACC_MINMAX_INTERVAL_OPTIONS_S.Length; i++)
            {
                MinMaxPicker.Items.Add(Convert.ToString(ACC_MINMAX_INTERVAL_OPTIONS_S[i]));
            }

            for (int i = 0; i < ACC_ODR_OPTIONS_HZ.Length; i++)
            {
                ODRPicker.Items.Add(Convert.ToString(ACC_ODR_OPTIONS_HZ[i]));
            }

            for (int i = 0; i < ACC_FS_OPTIONS_G.Length; i++)
            {
                FSPicker.Items.Add(Convert.ToString(ACC_FS_OPTIONS_G[i]));
            }

            TransmitPicker.SelectedIndexChanged += TransmitPickerValueChanged;
            AdvIntervalPicker.SelectedIndexChanged += AdvIntervalPickerValueChanged;
            RMSPicker.SelectedIndexChanged += AccRMSIntervalPickerValueChanged;
            MinMaxPicker.SelectedIndexChanged += AccMinMaxIntervalPickerValueChanged;
            ODRPicker.SelectedIndexChanged += AccODRPickerValueChanged;
            FSPicker.SelectedIndexChanged += AccFSPickerValueChanged;

        }

        /// <summary>
        /// Each picker handler sends a value to the helper only when it differs from the stored
        /// field. It then calls UpdateUI in either case, so the label and operation follow the
        /// current choice. A -1 index (nothing selected) is ignored.
        /// </summary>
        void AdvIntervalPickerValueChanged(object sender, EventArgs e)
        {
            if (AdvIntervalPicker.SelectedIndex != -1)
            {
                String currentValue = AdvIntervalPicker.Items[AdvIntervalPicker.SelectedIndex];
                if (!currentValue.Equals(advInterval))
                {
                    advInterval = currentValue;
                    DependencyService.Get<IBeaconHelper>().SetAdvInterval(advInterval);
                }

                UpdateUI();
            }
        }

        void AccRMSIntervalPickerValueChanged(object sender, EventArgs e)
        {
            if (RMSPicker.SelectedIndex != -1)
            {
                String currentValue = RMSPicker.Items[RMSPicker.SelectedIndex];
                if (!currentValue.Equals(rmsInterval))
                {
                    rmsInterval = currentValue;
                    DependencyService.Get<IBeaconHelper>().SetAccRMSInterval(rmsInterval);
                }
                UpdateUI();
            }
        }

        void AccMinMaxIntervalPickerValueChanged(object sender, EventArgs e)
        {
            if (MinMaxPicker.SelectedIndex != -1)
            {
                String currentValue = MinMaxPicker.Items[MinMaxPicker.SelectedIndex];
                if (!currentValue.Equals(minmaxInterval))
                {
                    minmaxInterval = currentValue;
                    DependencyService.Get<IBeaconHelper>().SetAccMinMaxInterval(minmaxInterval);
                }
                UpdateUI();
            }
        }

        /// <summary>
        /// The log line records the new index and the previous txPower before they are compared.
        /// </summary>
        void TransmitPickerValueChanged(object sender, EventArgs e)
        {
            if (TransmitPicker.SelectedIndex != -1)
            {
                ShifterApp.Helpers.ServiceHelper.GetService<IFileLogger>().LogAndFlush("Transmit Value chanes " + TransmitPicker.SelectedIndex + " " + txPower);

                String currentValue = TransmitPicker.Items[TransmitPicker.SelectedIndex];
                if (!currentValue.Equals(txPower))
                {
                    txPower = currentValue;
                    DependencyService.Get<IBeaconHelper>().SetTransmitPower(txPower);
                }
                UpdateUI();
            }
                
        }

        void AccODRPickerValueChanged(object sender, EventArgs e)
        {
            if (ODRPicker.SelectedIndex != -1)
            {
                String currentValue = ODRPicker.Items[ODRPicker.SelectedIndex];
                if (!currentValue.Equals(meterOdr))
                {
                    meterOdr = currentValue;
                    DependencyService.Get<IBeaconHelper>().SetAccMeterODR(meterOdr);
                }
                UpdateUI();
            }

        }


        void AccFSPickerValueChanged(object sender, EventArgs e)
        {
            if (FSPicker.SelectedIndex != -1)
            {
                String currentValue = FSPicker.Items[FSPicker.SelectedIndex];

                if (!currentValue.Equals(meterFs))
                {
                    meterFs = currentValue;
                    DependencyService.Get<IBeaconHelper>().SetAccMeterFS(meterFs);
                }
                UpdateUI();
            }

        }
        #endregion

        /// <summary>
        /// The Configure label shows when a reading exists and any picked setting differs from it.
        /// On the Configuration tab, this also sets the helper operation to "Configure" or back to
        /// "Read Status".
        /// </summary>
        void UpdateUI() 
        {
            if (_BeaconInfo != null && IsValueHasChanged())
            {
                SetConfigLabel.IsVisible = true;
            }
            else
            {
                SetConfigLabel.IsVisible = false;
            }

            if(ConfigDataLayout.IsVisible)
            {
                SetOperation(SetConfigLabel.IsVisible, "Configure");
            }
        }

        /// <summary>
        /// Same pattern for power. The label shows when the switch differs from the beacon's power
        /// mode, and on the Details tab the operation becomes "Beacon On"/"Beacon Off" or goes back
        /// to "Read Status".
        /// </summary>
        void UpdatePowerUI()
        {
            if (_BeaconInfo != null && IsPowerModeChanged())
            {
                SetpowerLabel.IsVisible = true;
            }
            else
            {
                SetpowerLabel.IsVisible = false;
            }

            if(DetailsDataLayout.IsVisible)
            {
                SetOperation(SetpowerLabel.IsVisible, GetOperationName(OperationSwitch.IsToggled));
            }
        }

        /// <summary>
        /// Calls SetOperation on the helper only when the helper's current operation is different,
        /// so repeated UI refreshes don't resend the same operation.
        /// </summary>
        void SetOperation(bool isChanged, string operationName)
        {
            if (isChanged)
            {
                if(!DependencyService.Get<IBeaconHelper>().GetOperation().Equals(operationName))
                {
                    DependencyService.Get<IBeaconHelper>().SetOperation(operationName);
                }
                
            } 
            else 
            {
                if (!DependencyService.Get<IBeaconHelper>().GetOperation().Equals("Read Status"))
                {
                    DependencyService.Get<IBeaconHelper>().SetOperation("Read Status");
                }

            }
        }

        /// <summary>
        /// True if any of the six settings differs from the last reading. For example, when the
        /// reading has "N/A" for txpower, Preloads leaves txPower null and the picker falls back to
        /// the default. The handler then stores that default string, and because it is not "N/A",
        /// this returns true.
        /// </summary>
        bool IsValueHasChanged()
        {

            if ((advInterval != null && !advInterval.Equals(_BeaconInfo["advinterval"]))
               || (IsRMSValueChanged())
               || (IsMinMaxValueChanged())
               || (IsAccOdrValueChanged())
               || (IsAccFSValueChanged())
               || (txPower != null && !txPower.Equals(_BeaconInfo["txpower"])))
            {
                return true;
            } 
            else 
            {
                return false;
            }
        }

        bool IsRMSValueChanged()
        {
            return (rmsInterval != null && !rmsInterval.Equals(_BeaconInfo["accrmsinterval"]));
        }

        bool IsMinMaxValueChanged()
        {
            return (minmaxInterval != null && !minmaxInterval.Equals(_BeaconInfo["accminmaxinterval"]));
        }

        bool IsAccOdrValueChanged()
        {
            return (meterOdr != null && !meterOdr.Equals(_BeaconInfo["accOdr"]));
        }

        bool IsAccFSValueChanged()
        {
            return (meterFs != null && !meterFs.Equals(_BeaconInfo["accFs"]));
        }

        /// <summary>
        /// Treats any powermode other than "On" as off. For example, a reading of "Off" with the
        /// switch turned on gives true.
        /// </summary>
        bool IsPowerModeChanged()
        {
            bool powermode = _BeaconInfo["powermode"].Equals("On");
            bool isOn = OperationSwitch.IsToggled;

            if( powermode == isOn)
            {
                return false;
            } 
            else 
            {
                return true;
            }
        }
        #region Interface Delegates

        /// <summary>
        /// The view model gets every reading. The first reading also fills the pickers and switches
        /// the layout from the no-result label to the tab view. _BeaconInfo is assigned before
        /// Preloads because the picker handlers that Preloads triggers call UpdateUI, which
        /// compares against it.
        /// </summary>
        public void BeaconInfoListChanged(IDictionary<string, string> beaconInfo)
        {
            var viewModel = BindingContext as BeaconPageViewModel;
            if (viewModel != null)
            {
                viewModel.BeaconInfoListChanged(beaconInfo);
                if (!isDataLoaded)
                {
                    this.InitPickerValues();
                    
                    isDataLoaded = true;
                    UpdateLayoutUI();
                }

                this._BeaconInfo = beaconInfo;

                Preloads(beaconInfo);
            }
        }

        /// <summary>
        /// Each field is set before its picker index. When setting the index fires the handler, the
        /// picked string then equals the field, so the beacon's own value is not sent back to the
        /// helper. An "N/A" value is skipped and leaves the field unchanged.
        /// </summary>
        private void Preloads(IDictionary<String, String> beaconInfo)
       {
             OperationSwitch.IsToggled = beaconInfo["powermode"].Equals("On") ? true : false;

            String To_Be_Excluded = "N/A";

            if (!beaconInfo["advinterval"].Equals(To_Be_Excluded))
            {
                advInterval = beaconInfo["advinterval"];
                AdvIntervalPicker.SelectedIndex = Array.IndexOf(ADV_INT_OPTIONS_MS, Convert.ToInt32(beaconInfo["advinterval"]));
            }


            if (!beaconInfo["accrmsinterval"].Equals(To_Be_Excluded))
            {
                rmsInterval = beaconInfo["accrmsinterval"];
                RMSPicker.SelectedIndex = Array.IndexOf(ACC_RMS_INTERVAL_OPTIONS_S, Convert.ToInt32(beaconInfo["accrmsinterval"]));
            }

            if (!beaconInfo["accminmaxinterval"].Equals(To_Be_Excluded))
            {
                minmaxInterval = beaconInfo["accminmaxinterval"];
                MinMaxPicker.SelectedIndex = Array.IndexOf(ACC_MINMAX_INTERVAL_OPTIONS_S, Convert.ToInt32(beaconInfo["accminmaxinterval"]));
            }


            if (!beaconInfo["accOdr"].Equals(To_Be_Excluded))
            {
                meterOdr = beaconInfo["accOdr"];
                ODRPicker.SelectedIndex = Array.IndexOf(ACC_ODR_OPTIONS_HZ, Convert.ToInt32(beaconInfo["accOdr"]));
            }

            
            if (!beaconInfo["accFs"].Equals(To_Be_Excluded))
            {
                meterFs = beaconInfo["accFs"];
                FSPicker.SelectedIndex = Array.IndexOf(ACC_FS_OPTIONS_G, Convert.ToInt32(beaconInfo["accFs"]));
            }


            if (!beaconInfo["txpower"].Equals(To_Be_Excluded))
            {
                txPower = beaconInfo["txpower"];
                TransmitPicker.SelectedIndex = Array.IndexOf(TX_POWER_OPTIONS_DBM, Convert.ToInt32(beaconInfo["txpower"]));
            }



            // A picker still at -1 (the value was "N/A" or not in its options) falls back to the
            // matching default from Constants. The handler then stores that default and sends it
            // to the helper, because it differs from the field.
            if (AdvIntervalPicker.SelectedIndex == -1)
            {
                AdvIntervalPicker.SelectedIndex = Array.IndexOf(ADV_INT_OPTIONS_MS, Constants.DEFAULT_ADV_INTERVAL_MS);
            }

            if (RMSPicker.SelectedIndex == -1)
            {
                RMSPicker.SelectedIndex = Array.IndexOf(ACC_RMS_INTERVAL_OPTIONS_S, Constants.DEFAULT_RMS_INTERVAL_S);
            }

            if (MinMaxPicker.SelectedIndex == -1)
            {
                MinMaxPicker.SelectedIndex = Array.IndexOf(ACC_MINMAX_INTERVAL_OPTIONS_S, Constants.DEFAULT_MINMAX_INTERVAL_S);
            }


            if (TransmitPicker.SelectedIndex == -1)
            {
                TransmitPicker.SelectedIndex = Array.IndexOf(TX_POWER_OPTIONS_DBM, Constants.DEFAULT_TX_POWER_DBM);
            }

            if (ODRPicker.SelectedIndex == -1)
            {
                ODRPicker.SelectedIndex = Array.IndexOf(ACC_ODR_OPTIONS_HZ, Constants.DEFAULT_ODR_INTERVAL_HZ);
            }

            if (FSPicker.SelectedIndex == -1)
            {
                FSPicker.SelectedIndex = Array.IndexOf(ACC_FS_OPTIONS_G, Constants.DEFAULT_FS_INTERVAL_G);
            }

            // These run last so the labels and operation match the values just loaded, including
            // the power switch set at the top.
            UpdateUI();
            UpdatePowerUI();
        }

        /// <summary>
        /// Pops one page on the main thread, and only when the navigation stack is not empty.
        /// </summary>
        private void NavigateToRootPage()
        {
            if (Navigation.NavigationStack.Count > 0)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.Navigation.PopAsync();
                });
            }
        }
        #endregion

        #region Button methods

        /// <summary>
        /// The selector is moved under the Details button. The power comparison is rerun only when
        /// the Details layout is actually visible, which needs data to be loaded.
        /// </summary>
        void DetailsBtn_Clicked(object sender, EventArgs e)
        {
            Selector.TranslationX = DetailsBtn.X;
            selectedTab = SelectedTab.DETAILS;
            UpdateLayoutUI();

            if(DetailsDataLayout.IsVisible)
            {
                UpdatePowerUI();
            }
        }

        /// <summary>
        /// Once data is loaded, the picker handlers are run again with null arguments, which they
        /// don't read. This sends any stored value that differs and refreshes the label before the
        /// final operation check.
        /// </summary>
        void ConfigBtn_Clicked(object sender, EventArgs e)
        {
            Selector.TranslationX = ConfigBtn.X;
            selectedTab = SelectedTab.CONFIGURATION;
            UpdateLayoutUI();


            if(isDataLoaded)
            {
                AdvIntervalPickerValueChanged(this, null);
                TransmitPickerValueChanged(this, null);
                AccMinMaxIntervalPickerValueChanged(this, null);
                AccRMSIntervalPickerValueChanged(this, null);
                AccODRPickerValueChanged(this, null);
                AccFSPickerValueChanged(this, null);
            }

            if(ConfigDataLayout.IsVisible)
            {
                UpdateUI();
            }
           
        }

        /// <summary>
        /// Maps the power switch state to the operation name that SetOperation compares and sends.
        /// </summary>
        public string GetOperationName(bool operation)
        {
            return operation ? "Beacon On" : "Beacon Off";
        }

        #endregion

       

        #region life cycle methods

        /// <summary>
        /// PageBroughtToTop runs only when this page is on top of App.PageStack, so the reading
        /// delegate is not registered while another page covers it.
        /// </summary>
        protected override void OnAppearing()
        {
            

            base.OnAppearing();
            CheckNFCState();

            if (App.PageStack.Peek().Equals(this))
            {
                PageBroughtToTop();
            }

            
        }

        /// <summary>
        /// Only tells the view model. The reading delegate stays registered until
        /// PagePoppedFromStack.
        /// </summary>
        protected override void OnDisappearing()
        {
            
            base.OnDisappearing();
            
            var viewModel = BindingContext as BeaconPageViewModel;
            if (viewModel != null)
            {
                viewModel.PageDisappearing();
            }

        }

        #endregion

        /// <summary>
        /// Registering beaconInfoDelegate here is what lets readings reach BeaconInfoListChanged.
        /// The layout is refreshed so an unloaded page shows the no-result label.
        /// </summary>
        public override void PageBroughtToTop()
        {
            DependencyService.Get<IBeaconHelper>().SetBeaconInfoDelegate(beaconInfoDelegate);

            var viewModel = BindingContext as BeaconPageViewModel;
            if (viewModel != null)
            {
                viewModel.PageAppearing();
            }

            UpdateLayoutUI();
        }

        /// <summary>
        /// Three states: no data shows only the no-result label; with data, either the Details
        /// layout or the Configuration layout is shown, depending on the selected tab.
        /// </summary>
        public void UpdateLayoutUI()
        {
            if(!isDataLoaded)
            {
                NoResultLabel.IsVisible = true;
                DetailsDataLayout.IsVisible = false;
                ConfigDataLayout.IsVisible = false;
            }
            else 
            {
                NoResultLabel.IsVisible = false;
                if (selectedTab == SelectedTab.DETAILS)
                {
                    DetailsDataLayout.IsVisible = true;
                    ConfigDataLayout.IsVisible = false;
                }
                else
                {
                    DetailsDataLayout.IsVisible = false;
                    ConfigDataLayout.IsVisible = true;

                }
            }
        }

        /// <summary>
        /// Order matters: the operation goes back to "Read Status" and the delegate is cleared
        /// before the disconnect, so no late update reaches this page. isDataLoaded is reset so a
        /// new visit shows the no-result view until new data arrives.
        /// </summary>
        public override void PagePoppedFromStack()
        {
           
            if (!DependencyService.Get<IBeaconHelper>().GetOperation().Equals("Read Status"))
            {
                DependencyService.Get<IBeaconHelper>().SetOperation("Read Status");
            }

            isDataLoaded = false;
            DependencyService.Get<IBeaconHelper>().SetBeaconInfoDelegate(null);
            
            ShifterApp.Helpers.ServiceHelper.GetService<IConnection>().SetSelectedDevice(null);
            DependencyService.Get<IBeaconHelper>().DisconnectDevice();
        }
    }




    
}
