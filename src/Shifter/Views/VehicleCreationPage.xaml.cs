/*
 * Drives a cascading vehicle picker in which type, make, series, model and options are chosen in
 * that order, each from an action sheet filled by a Vehicle lookup that is keyed on the choices
 * above it. Each handler clears its own value and every value below it, sets ModelId back to -1,
 * shows the warning for the next step and locks the later layouts. It then stores the choice and
 * unlocks only the next layout. Choosing options builds a suggested name and scans platform
 * options for an autopilot profile. Editing instead copies an existing vehicle into the view model
 * and unlocks everything at once.
 */
using ShifterApp.Helpers;
using ShifterApp.Translation;
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using static Shifter.Database.Model.EnumTable;
using Shifter.Database;
using Shifter.Database.Model;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Util;
using Shifter.ViewModels;

namespace Shifter.Views;

public partial class VehicleCreationPage : TBBasePage {
    /// <summary>
    /// Prefix for log lines, giving for example "[VehicleCreationPage] Vehicle Make is Selected "
    /// followed by the chosen label.
    /// </summary>
    public static string TAG = "[" + nameof(VehicleCreationPage) + "] ";
    /// <summary>
    /// Only the editing constructor sets this to true.
    /// </summary>
    bool IsEdit = false;
    /// <summary>
    /// The edited vehicle's name, captured before copying; it stays null when a new vehicle is
    /// being created.
    /// </summary>
    public string oldName = null;
    VehicleCreationViewModel viewModel = null;
    public PAGES CurrentPage;
    private float antennaReferencePointValue;
    SelectVehicleDelegate selectVehicleDelegate;
    /// <summary>
    /// EnableViews sets this to true when editing; when creating, the platform-option scan in
    /// OnVehicleOptionsTapped sets it.
    /// </summary>
    private bool isAutoPilotProfile;
    /// <summary>
    /// The working copy given to the view model, so that assignments made on the page land on it
    /// rather than on the vehicle passed in.
    /// </summary>
    private Vehicle currentVehicle;
    private DeviceModel ConnectedDevice;
    /// <summary>
    /// Nullable; EnableViews fills it from the model type and the vehicle subtype.
    /// </summary>
    private AntennaReferencePoint? antennaReferencePoint;
    /// <summary>
    /// Localized button labels, loaded once; every action-sheet handler compares its result with
    /// cancel to detect a dismissal.
    /// </summary>
    private string ok;
    private string cancel;
    private string vdbDataContent;

    /// <summary>
    /// Creation path: the layouts keep their XAML state and the user starts the cascade at vehicle
    /// type.
    /// </summary>
    public VehicleCreationPage(DeviceModel connectedDevice) {
        InitializeComponent();

        selectVehicleDelegate = new(SelectVehicle);

        ConnectedDevice = connectedDevice;

        // Pull out VehicleViewModel from binding context
        viewModel = BindingContext as VehicleCreationViewModel;

        ok = ResourceLoader.Instance["Ok"];
        cancel = ResourceLoader.Instance["Cancel"];
    }

    TaskCompletionSource<string> EntryPopupTaskCompletion;

    /// <summary>
    /// Page for editing an existing vehicle
    /// </summary>
    /// <param name="vehicle"></param>
    /// <param name="connectedDevice"></param>
    public VehicleCreationPage(Vehicle vehicle, DeviceModel connectedDevice)
    {
        // IsEdit is set before InitializeComponent, so it is already true when the XAML is loaded.
        IsEdit = true;
        InitializeComponent();

        ConnectedDevice = connectedDevice;

        //Pull out VehicleViewModel from binding context
        viewModel = BindingContext as VehicleCreationViewModel;

        ok = ResourceLoader.Instance["Ok"];
        cancel = ResourceLoader.Instance["Cancel"];

        // If the binding context is not a VehicleCreationViewModel, the as-cast yields null and
        // none of the edit setup runs.
        if (viewModel != null) {
            currentVehicle = new Vehicle();
            oldName = vehicle.Name;
            // Shallow copy: the properties are set on a new instance, while reference-typed
            // property values stay shared with the original.
            CopyClass(vehicle, currentVehicle);
            viewModel.NewVehicle = currentVehicle;
            // Rebuilds the cascade selections from the stored ModelId; EnableViews below reads its
            // Type, so this must come first.
            viewModel.NewVehicleModel = Vehicle.GetVehicleModel(currentVehicle.ModelId);

            EnableViews();

            SetWarnings();
        }
    }

    /// <summary>
    /// An existing vehicle already has every choice made, so all layouts open together, the vehicle
    /// is treated as an autopilot profile and Next is enabled. It then derives the measurement
    /// image and antenna reference point from the model type and subtype. It requires viewModel and
    /// NewVehicleModel to be non-null.
    /// </summary>
    private void EnableViews()
    {
        // Show everything else in creation
        MakeLayout.IsEnabled = true;
        SeriesLayout.IsEnabled = true;
        ModelLayout.IsEnabled = true;
        OptionsLayout.IsEnabled = true;
        NameLayout.IsEnabled = true;

        AutopilotOptionsLayout.IsEnabled = true;
        IMUYawLayout.IsEnabled = true;
        IMUPitchLayout.IsEnabled = true;
        IMURollLayout.IsEnabled = true;

        isAutoPilotProfile = true;
        TypeWarning.IsVisible = false;
        Next.IsEnabled = true;

        SetVehicleMeasurementImage(viewModel.NewVehicleModel.Type);

        // figure out antenna
        antennaReferencePoint = VehicleUtil.GetAntennaReferencePoint(viewModel.NewVehicleModel.Type,
            viewModel.NewVehicle.GetVehicleSubTypeId());
        SetAntennaReferencePointViewmodelValue();

    }

    /// <summary>
    /// Uses the runtime type of copyFrom and copies only public instance properties that have both
    /// a getter and a setter; read-only or write-only properties are skipped. Passing null for
    /// either argument throws before anything is copied.
    /// </summary>
    private static void CopyClass<T>(T copyFrom, T copyTo)
    {
        if (copyFrom == null || copyTo == null)
        {
            throw new Exception("Must not specify null parameters");
        }

        foreach (var prop in copyFrom.GetType().GetProperties().Where(prop => prop.CanRead && prop.CanWrite))
        {
            var value = prop.GetValue(copyFrom);
            prop.SetValue(copyTo, value);
        }
    }

    private void OnBackIconTapped(object sender, EventArgs e) {
        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle back button is pressed");
        ShowQuitAlert(); //in TBBasePage
    }

    /// <summary>
    /// First step of the cascade: a new type invalidates every later choice, so the whole chain
    /// below it is reset.
    /// </summary>
    async void OnVehicleTypeTapped(object sender, EventArgs e) {
        var VehicleTypes = Vehicle.GetTableValues("Vehicle_type");
        // action sheets with a lot of rows tend to go off screen, switching it from lamda to a variable makes it reference the page itself and its solved.
        var result = await DisplayActionSheet(ResourceLoader.Instance["vehicle_type"], cancel, null, EnumTable.ConvertString(VehicleTypes));
        // Closing the sheet gives null and the cancel button returns the cancel label; in both
        // cases the current selections stay untouched.
        if (result != null && !result.Equals(cancel))
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG+ "Vehicle Type is Selected "+ result);
            viewModel.NewVehicleModel.Type = null;
            viewModel.NewVehicleModel.Model = null;
            viewModel.NewVehicleModel.VehicleMake = null;
            // set model id to -1 every time value is changes under model type
            viewModel.NewVehicle.ModelId = -1;
            viewModel.NewVehicleModel.VehicleSeries = null;
            viewModel.NewVehicleModel.VehicleOptions = null;
            viewModel.NewVehicleModel.AutopilotPlatformOptions = null;
            viewModel.NewVehicle.Name = null;
            TypeWarning.IsVisible = false;
            MakeWarning.IsVisible = true;
            SeriesWarning.IsVisible = false;
            ModelWarning.IsVisible = false;
            OptionsWarning.IsVisible = false;
            // Locks every later layout; only MakeLayout is unlocked again at the end, once the
            // type is stored.
            MakeLayout.IsEnabled = false;
            SeriesLayout.IsEnabled = false;
            ModelLayout.IsEnabled = false;
            OptionsLayout.IsEnabled = false;
            NameLayout.IsEnabled = false;
            Next.IsEnabled = false;

            // Maps the chosen label back to its enum through the same table used to fill the
            // sheet.
            VehicleType vehicleType = (VehicleType)EnumTable.GetEnum(VehicleTypes, result);
            if (viewModel != null) {
                // The type is kept twice: as a string on the vehicle and as an enum on the model.
                viewModel.NewVehicle.Type = ConvertionUtil.ConvertEnumToString(vehicleType);
                viewModel.NewVehicleModel.Type = vehicleType;
                // manufacture and model can be selected
            }

            SetVehicleMeasurementImage(vehicleType);

            MakeLayout.IsEnabled = true;
        }
    }

    /// <summary>
    /// Relies on Type already being set; in the creation flow MakeLayout only unlocks after a type
    /// is chosen.
    /// </summary>
    async void OnVehicleManufacturerTapped(object sender, EventArgs e)
    {
        var vehicleManufacturers = Vehicle.GetVehicleManufacturers((int)viewModel.NewVehicleModel.Type);
        string result = await DisplayActionSheet(ResourceLoader.Instance["vehicle_make"], cancel, null, EnumTable.ConvertString(vehicleManufacturers));
        if (result != null && !result.Equals(cancel)) {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Make is Selected " + result);
            viewModel.NewVehicleModel.VehicleMake = null;
            viewModel.NewVehicleModel.Model = null;
            // Clears the make and everything below it, but keeps the type.
            viewModel.NewVehicle.ModelId = -1;
            viewModel.NewVehicleModel.VehicleSeries = null;
            viewModel.NewVehicleModel.VehicleOptions = null;
            viewModel.NewVehicleModel.AutopilotPlatformOptions = null;
            viewModel.NewVehicle.Name = null;
            TypeWarning.IsVisible = false;
            MakeWarning.IsVisible = false;
            SeriesWarning.IsVisible = true;
            ModelWarning.IsVisible = false;
            OptionsWarning.IsVisible = false;
            SeriesLayout.IsEnabled = false;
            ModelLayout.IsEnabled = false;
            OptionsLayout.IsEnabled = false;
            NameLayout.IsEnabled = false;
            Next.IsEnabled = false;

            // The label is converted back to a Manufacturer through the manufacturer table for
            // this type.
            Manufacturer manufacturer = (Manufacturer)EnumTable.GetEnum(vehicleManufacturers, result);
            if (viewModel != null) {
                viewModel.NewVehicleModel.VehicleMake = manufacturer;
            }

            SeriesLayout.IsEnabled = true;
        }
    }

    /// <summary>
    /// Series come back as plain strings, so the handler rebuilds a VehicleSeries from the chosen
    /// name.
    /// </summary>
    async void OnVehicleSeriesTapped(object sender, EventArgs e)
    {
        var VehicleSeriesNames = Vehicle.GetVehicleSeries((int)viewModel.NewVehicleModel.Type, (int)viewModel.NewVehicleModel.VehicleMake);
        string result = await DisplayActionSheet(ResourceLoader.Instance["vehicle_series"], cancel, null, VehicleSeriesNames);
        if (result != null && !result.Equals(cancel)) 
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG+"Vehicle Series is Selected "+result);
            viewModel.NewVehicle.ModelId = -1;
            viewModel.NewVehicleModel.Model = null;
            viewModel.NewVehicleModel.VehicleSeries = null;
            viewModel.NewVehicleModel.VehicleOptions = null;
            viewModel.NewVehicleModel.AutopilotPlatformOptions = null;
            viewModel.NewVehicle.Name = null;
            TypeWarning.IsVisible = false;
            MakeWarning.IsVisible = false;
            SeriesWarning.IsVisible = false;
            ModelWarning.IsVisible = true;
            OptionsWarning.IsVisible = false;
            ModelLayout.IsEnabled = false;
            OptionsLayout.IsEnabled = false;
            NameLayout.IsEnabled = false;
            Next.IsEnabled = false;

            VehicleSeries series = new VehicleSeries();
            // The series id is looked up from the make and the chosen name; both later lookups,
            // for models and options, take this id.
            series.id = Vehicle.GetSeriesId((int)viewModel.NewVehicleModel.VehicleMake, result);
            series.makeId = (int)viewModel.NewVehicleModel.VehicleMake;
            series.name = result;
            if (viewModel != null) {
                viewModel.NewVehicleModel.VehicleSeries = series;
            }
            ModelLayout.IsEnabled = true;
        }
    }
    /// <summary>
    /// Requires the type, make and series to be set; the model is kept as the raw chosen string.
    /// </summary>
    async void OnVehicleModelTapped(object sender, EventArgs e)
    {
        var VehicleModels = Vehicle.GetVehicleModel((int)viewModel.NewVehicleModel.Type, (int)viewModel.NewVehicleModel.VehicleMake, viewModel.NewVehicleModel.VehicleSeries.id);
        string result = await DisplayActionSheet(ResourceLoader.Instance["model"], cancel, null, VehicleModels);
        if (result != null && !result.Equals(cancel)) {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Model is Selected " + result);
            viewModel.NewVehicle.ModelId = -1;
            viewModel.NewVehicleModel.Model = null;
            viewModel.NewVehicleModel.VehicleOptions = null;
            viewModel.NewVehicleModel.AutopilotPlatformOptions = null;
            viewModel.NewVehicle.Name = null;
            TypeWarning.IsVisible = false;
            MakeWarning.IsVisible = false;
            SeriesWarning.IsVisible = false;
            ModelWarning.IsVisible = false;
            OptionsWarning.IsVisible = true;
            OptionsLayout.IsEnabled = false;
            NameLayout.IsEnabled = false;
            Next.IsEnabled = false;
            if (viewModel != null) {
                // OptionsLayout unlocks only after the model string is stored, since the options
                // lookup takes it as a key.
                viewModel.NewVehicleModel.Model = result;
                OptionsLayout.IsEnabled = true;
            }
        }
    }

    /// <summary>
    /// Last step: it stores the option, suggests a name, decides on an autopilot profile and
    /// enables Next.
    /// </summary>
    async void OnVehicleOptionsTapped(object sender, EventArgs e) {
        var VehicleOptions = Vehicle.GetVehicleOptions((int)viewModel.NewVehicleModel.Type, (int)viewModel.NewVehicleModel.VehicleMake, viewModel.NewVehicleModel.VehicleSeries.id, viewModel.NewVehicleModel.Model);
        string result = await DisplayActionSheet(ResourceLoader.Instance["vehicle_options"], cancel, null, EnumTable.ConvertString(VehicleOptions));
        if (result != null && !result.Equals(cancel)) 
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Vehicle Options is Selected "+result);
            viewModel.NewVehicleModel.VehicleOptions = null;
            viewModel.NewVehicleModel.AutopilotPlatformOptions = null;
            viewModel.NewVehicle.Name = null;
            TypeWarning.IsVisible = false;
            MakeWarning.IsVisible = false;
            SeriesWarning.IsVisible = false;
            ModelWarning.IsVisible = false;
            OptionsWarning.IsVisible = false;
            NameLayout.IsEnabled = false;
            Next.IsEnabled = false;

            VehicleOption option = (VehicleOption)EnumTable.GetEnum(VehicleOptions, result);
            if (viewModel != null) {
                viewModel.NewVehicleModel.VehicleOptions = option;

                // The name and profile are worked out only when all four cascade values are
                // present.
                if (viewModel.NewVehicleModel.VehicleMake != null && viewModel.NewVehicleModel.Model != null && viewModel.NewVehicleModel.VehicleSeries != null
                        && viewModel.NewVehicleModel.VehicleOptions != null) {
                    string modelString;
                    string origModel = viewModel.NewVehicleModel.Model;
                    string seriesName = viewModel.NewVehicleModel.VehicleSeries.name;

                    // This avoids repeating the series: with series "T7", the model "T7 270" stays
                    // as it is, while "270" becomes "T7 270".
                    if (origModel.StartsWith(seriesName)) {
                        modelString = origModel; // already prefixed
                    } else {
                        modelString = seriesName + ' ' + origModel; // prefix with series name
                    }
                    

                    // Joins the localized label for the make's enum name, a space and modelString,
                    // then passes the result through CheckAgainstCurrentNames before storing it as
                    // the name.
                    string newName = ServiceHelper.GetService<ICommonUtil>().GetLabel(typeof(Manufacturer), Enum.GetName(typeof(Manufacturer), (int)viewModel.NewVehicleModel.VehicleMake))
                        + ' ' + modelString;
                    viewModel.NewVehicle.Name = CheckAgainstCurrentNames(newName);
    
                    // Resolves a model id for each platform option and tests it. The loop stops at
                    // the first autopilot match, so the flag is true if any option matches. If
                    // none match, the last option's result (false) remains. An empty list leaves
                    // the earlier value unchanged.
                    foreach (EnumTable apOpt in Vehicle.GetAutopilotPlatformOptions((int)viewModel.NewVehicleModel.Type,
                                    (int)viewModel.NewVehicleModel.VehicleMake,
                                    viewModel.NewVehicleModel.VehicleSeries.id,
                                    viewModel.NewVehicleModel.Model,
                                    (int)viewModel.NewVehicleModel.VehicleOptions)) {
                        // The id is local here and is used only for the autopilot test.
                        var id = Vehicle.GetModelId((int)viewModel.NewVehicleModel.Type,
                                (int)viewModel.NewVehicleModel.VehicleMake,
                                viewModel.NewVehicleModel.VehicleSeries.id,
                                viewModel.NewVehicleModel.Model,
                                (int)viewModel.NewVehicleModel.VehicleOptions,
                                apOpt.Id);
                        isAutoPilotProfile = IsAutopilotProfile(id);
                        // stop at the first autopilot profile so isAutoPilotProfile stays consistent with the platform option found
                        if (isAutoPilotProfile) {
                            break;
                        }
                    }

                    // The name field and Next unlock only on this path, that is, once every
                    // cascade value is chosen.
                    NameLayout.IsEnabled = true;
                    NameLayout.BackgroundColor = Microsoft.Maui.Graphics.Colors.White;
                    Next.IsEnabled = true;
                }
            }
        }
    }
}
