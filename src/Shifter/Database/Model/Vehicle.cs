/*
 * Vehicle is a record stored through EquipmentDatabase, and it raises PropertyChanged when its
 * geometry, IMU, name, type, model and selection properties are set. Its static helpers query the
 * vehicle_model table and its lookup tables to offer choices that narrow step by step:
 * manufacturers for a type, series names for a type and manufacturer, models for a series, options
 * for a model, then autopilot platform options. GetSeriesId and GetModelId turn the chosen names
 * back into row ids. The instance's ModelId then feeds GetVehicleSubTypeId, and a model id feeds
 * GetVehicleModel(int) to rebuild the full model description. Most choice queries append two
 * shared SQL fragments to their WHERE clause.
 */
using Shifter.Database.Utils;
using Shifter.Models;
using Shifter.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Shifter.Database.Model
{
    /// <summary>
    /// Properties with explicit backing fields notify listeners through NotifyPropertyChanged;
    /// auto-properties further down do not, so changes to them are invisible to anyone bound to
    /// PropertyChanged.
    /// </summary>
    public class Vehicle : DatabaseBaseModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Built once as the text " and ( statusId = 0 or statusId = 5 ) ", it begins with "and",
        /// so it can only be appended after an existing WHERE condition.
        /// </summary>
        static string VehicleIsReleased = " and ( " + "statusId" + " = " + 0 + " or " + "statusId" + " = " + 5 + " ) ";
        /// <summary>
        /// Keeps rows whose renamed column is NULL or 0; the IS NULL branch is needed because
        /// "renamed = 0" alone would drop rows where the column was never set.
        /// </summary>
        static string SelectionForNonRenamedVehicles = " and ( " + "renamed" + " is null or " + "renamed" + " = 0 )";


        /// <summary>
        /// Backing fields for the notifying properties below; writing a field directly skips the
        /// PropertyChanged event.
        /// </summary>
        string _Name;
        string _Type;
        int _ModelId;
        string _GuidanceSelection;

        float _AntennaHeight;
        float _AntennaLeftRightOffset;
        float _FrontAxleToAntenna;
        float _RearAxleToAntenna;
        float _CenterOfRotation;
        float _Wheelbase;
        float _PhysicalWidth;
        float _AntennaToThreePointHitch;
        float _AntennaToTowHitch;
        float _TrackSpacing;
        float _FixedAxleToTowHitch;
        float _FixedAxleToThreePointHitch;

        /// <summary>
        /// IMU mounting angles, exposed through notifying properties just like the geometry values.
        /// </summary>
        float _PrimaryIMUYaw;
        float _PrimaryIMUPitch;
        float _PrimaryIMURoll;

        /// <summary>
        /// Each notifying setter raises the event even when the new value equals the old one; no
        /// equality check is made.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");

            }
        }
        public string Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
                NotifyPropertyChanged("Type");

            }
        }
        public int ModelId
        {
            get { return _ModelId; }
            set
            {
                _ModelId = value;
                NotifyPropertyChanged("ModelId");

            }
        }
        public string GuidanceSelection
        {
            get { return _GuidanceSelection; }
            set
            {
                _GuidanceSelection = value;
                NotifyPropertyChanged("GuidanceSelection");

            }
        }

        public float PrimaryIMUYaw
        {
            get { return _PrimaryIMUYaw; }
            set
            {
                _PrimaryIMUYaw = value;
                NotifyPropertyChanged("PrimaryIMUYaw");

            }
        }
        public float PrimaryIMUPitch
        {
            get { return _PrimaryIMUPitch; }
            set
            {
                _PrimaryIMUPitch = value;
                NotifyPropertyChanged("PrimaryIMUPitch");

            }
        }
        public float PrimaryIMURoll
        {
            get { return _PrimaryIMURoll; }
            set
            {
                _PrimaryIMURoll = value;
                NotifyPropertyChanged("PrimaryIMURoll");

            }
        }


        public float AntennaHeight
        {
            get { return _AntennaHeight; }
            set
            {
                _AntennaHeight = value;
                NotifyPropertyChanged("AntennaHeight");

            }
        }
        public float AntennaLeftRightOffset
        {

            get { return _AntennaLeftRightOffset; }
            set
            {
                _AntennaLeftRightOffset = value;
                NotifyPropertyChanged("AntennaLeftRightOffset");

            }
        }
        public float FrontAxleToAntenna
        {

            get { return _FrontAxleToAntenna; }
            set
            {
                _FrontAxleToAntenna = value;
                NotifyPropertyChanged("FrontAxleToAntenna");

            }
        }
        public float RearAxleToAntenna
        {

            get { return _RearAxleToAntenna; }
            set
            {
                _RearAxleToAntenna = value;
                NotifyPropertyChanged("RearAxleToAntenna");

            }
        }
        public float CenterOfRotation
        {
            get { return _CenterOfRotation; }
            set
            {
                _CenterOfRotation = value;
                NotifyPropertyChanged("CenterOfRotation");

            }
        }
        public float FixedAxleToTowHitch
        {
            get { return _FixedAxleToTowHitch; }
            set
            {
                _FixedAxleToTowHitch = value;
                NotifyPropertyChanged("FixedAxleToTowHitch");

            }
        }
        public float FixedAxleToThreePointHitch
        {
            get { return _FixedAxleToThreePointHitch; }
            set
            {
                _FixedAxleToThreePointHitch = value;
                NotifyPropertyChanged("FixedAxleToThreePointHitch");

            }
        }
        public float AntennaToThreePointHitch
        {
            get { return _AntennaToThreePointHitch; }
            set
            {
                _AntennaToThreePointHitch = value;
                NotifyPropertyChanged("AntennaToThreePointHitch");

            }
        }
        public float AntennaToTowHitch
        {
            get { return _AntennaToTowHitch; }
            set
            {
                _AntennaToTowHitch = value;
                NotifyPropertyChanged("AntennaToTowHitch");

            }
        }
        public float TrackSpacing
        {
            get { return _TrackSpacing; }
            set
            {
                _TrackSpacing = value;
                NotifyPropertyChanged("TrackSpacing");

            }
        }
        public float Wheelbase
        {
            get { return _Wheelbase; }
            set
            {
                _Wheelbase = value;
                NotifyPropertyChanged("Wheelbase");

            }
        }
        public float PhysicalWidth
        {
            get { return _PhysicalWidth; }
            set
            {
                _PhysicalWidth = value;
                NotifyPropertyChanged("PhysicalWidth");

            }
        }

        /// <summary>
        /// Uuid and the ids below are plain auto-properties: setting them never raises
        /// PropertyChanged.
        /// </summary>
        public string Uuid { get; set; }
        public int Valid { get; set; }
        public string GnssReceiverSerialNumber { get; set; }
        public int VehicleGuidanceTypeId { get; set; }
        public int VehicleGuidanceAutopilotConfigId { get; set; }
        public int VehicleGuidanceEZPilotConfigId { get; set; }
        public int VehicleGuidanceEZSteerConfigId { get; set; }

        public int VehicleGuidanceManualConfigId { get; set; }
        public int RecordAgRemoteLogs { get; set; }
        public int RowGuidance { get; set; }
        public int LegacySensors { get; set; }
        public int NmeaOutputConfigId { get; set; }
        public int SerialDataInputConfigId { get; set; }
        public int RemoteOutputConfigId { get; set; }
        public int RadarOutputConfigId { get; set; }
        public int VehicleGuidanceSubTypeId { get; set; }
        public int MaxMovingSpeedEnable { get; set; }
        public double MaxMovingSpeed { get; set; }
        public int SwathChangeOverPoint { get; set; }

        /// <summary>
        /// A private auto-property stands in for a field here; it backs IsSelected, which adds the
        /// notification.
        /// </summary>
        private bool _IsSelected { get; set; }
        public int userAutopilotId { get; set; }

        /// <summary>
        /// Selection state kept on the object itself, with listeners notified on every assignment.
        /// </summary>
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Every new instance starts with a fresh random GUID string as Uuid; GetVehicleNames uses
        /// Uuid as its dictionary key.
        /// </summary>
        public Vehicle()
        {
            Uuid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// The id is bound as a query parameter; null is returned for no match, and the first row
        /// is returned if several match.
        /// </summary>
        public override IDataModel Get(int Id)
        {
            var Vehicles = EquipmentDatabase.Instance.Query<Vehicle>("SELECT * FROM Vehicle WHERE Id = ? ", Id);
            if (Vehicles == null || !Vehicles.Any())
            {
                return null;
            }

            return Vehicles[0];
        }

        /// <summary>
        /// Returns every stored vehicle, with no status or rename filter.
        /// </summary>
        public static List<Vehicle> GetVehicles()
        {
            return EquipmentDatabase.Instance.Query<Vehicle>("SELECT * FROM Vehicle");
        }


        /// <summary>
        /// Maps each vehicle's Uuid to its Name; Dictionary.Add throws ArgumentException if two
        /// rows share a Uuid, so no partial map is returned in that case.
        /// </summary>
        public static IDictionary<string, string> GetVehicleNames()
        {
            IDictionary<string, string> vehicleNames = new Dictionary<string, string>();
            var vehicles = EquipmentDatabase.Instance.Query<Vehicle>("SELECT * FROM Vehicle");
            foreach (var vehicle in vehicles)
            {
                vehicleNames.Add(vehicle.Uuid, vehicle.Name);
            }

            return vehicleNames;
        }

        /// <summary>
        /// True when the database reports at least one affected row; zero affected rows gives
        /// false, not an exception.
        /// </summary>
        public bool DeleteVehicle()
        {
            return EquipmentDatabase.Instance.Delete(this) > 0;
        }

        /// <summary>
        /// Same rule as DeleteVehicle: true only when the update touches one or more rows.
        /// </summary>
        public bool UpdateVehicle()
        {
            return EquipmentDatabase.Instance.Update(this) > 0;
        }

        /// <summary>
        /// Two queries: distinct manufacturerId values for released, non-renamed models of the
        /// given type, then the matching Manufacturer rows through GetMatchesID. If no model
        /// matches, the second query is built with an empty id list.
        /// </summary>
        public static List<EnumTable> GetVehicleManufacturers(int vehicleTypeId)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT Distinct manufacturerId FROM vehicle_model where vehicleTypeId = " + vehicleTypeId + VehicleIsReleased + SelectionForNonRenamedVehicles);

            // Collect the _id values into a list
            List<int> ids = new List<int>();
            foreach (var persistable in persistables)
            {
                ids.Add(persistable.manufacturerId);
            }
            return GetMatchesID ( typeof(Manufacturer), "Manufacturer", ids);
        }

        /// <summary>
        /// Reads every name in the given table except the two excluded literal values, which are
        /// compared with their surrounding spaces. The results are always typed as VehicleType,
        /// whatever table is passed.
        /// </summary>
        public static List<EnumTable> GetTableValues ( String tableName)
        {
            List<Persistables> enums = EquipmentDatabase.Instance.Query<Persistables>("SELECT name FROM " + tableName + " where name != ' OTHER ' and name != ' DRAINAGE_MACHINE '");
            return ConvertToEnumTables(typeof(VehicleType), enums);
        }
        /// <summary>
        /// Skips null or empty names and trims the rest before wrapping them, so a stored " TRACTOR
        /// " becomes "TRACTOR"; the input order is kept.
        /// </summary>
        static List<EnumTable> ConvertToEnumTables( Type type, List<Persistables> persistables)
        {
            List<EnumTable> arr = new List<EnumTable>(); 
            foreach(var persistable in persistables)
            {
                if (persistable.name != null && !persistable.name.Equals(""))
                {
                    arr.Add(new EnumTable(type, persistable.name.Trim()));
                }
            }
            return arr;
        }

        /// <summary>
        /// The series name is bound as a parameter while manufacturerId is concatenated; -1 signals
        /// that no manufacturer_series row matched.
        /// </summary>
        public static int GetSeriesId(int manufacturerId, string seriesName)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT * FROM manufacturer_series where series = ? and manufacturerId = " + manufacturerId, seriesName);

            if (persistables.Count > 0)
                return persistables[0]._id;
            else
                return -1;
        }
        /// <summary>
        /// Resolves the full set of choices (type, manufacturer, series, model name, option,
        /// platform option) to one vehicle_model _id, limited to released, non-renamed rows; -1
        /// when none match. If several match, the first row returned is used.
        /// </summary>
        public static int GetModelId(int typeId, int manufacturerId, int seriesId, string model, int optionId, int autopilotPlatformOptionId)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
            "SELECT * FROM vehicle_model where manufacturerId = " + manufacturerId + " and seriesId = " + seriesId 
                + " and vehicleTypeId = " + typeId + " and vehicleOptionId = " + optionId + " and autopilotPlatformOptionId = " + autopilotPlatformOptionId + " and model = ?"
                + SelectionForNonRenamedVehicles + VehicleIsReleased, model);
            
            if (persistables.Count > 0)
                return persistables[0]._id;
            else
                return -1;
        }

        /// <summary>
        /// Distinct model names for a type, manufacturer and series, filtered like the other choice
        /// lists and sorted ordinally by Array.Sort's default string comparer; an empty result
        /// gives an empty array.
        /// </summary>
        public static string[] GetVehicleModel(int typeId, int manufacturerId, int seriesId)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT Distinct model FROM vehicle_model where manufacturerId = " + manufacturerId + " and seriesId = " + seriesId + " and vehicleTypeId = " + typeId + SelectionForNonRenamedVehicles + VehicleIsReleased);

            string[] arr = new string[persistables.Count];
            int index = 0;
            foreach (var persistable in persistables)
            {
                arr[index++] = persistable.model;
            }
            Array.Sort(arr);

            return arr;
        }

        /// <summary>
        /// Looks up this instance's ModelId in vehicle_model; -1 means no row has that _id, for
        /// example while ModelId is still 0 and no row uses 0.
        /// </summary>
        public int GetVehicleSubTypeId()
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT Distinct vehicleSubTypeId FROM vehicle_model where _id = " + this.ModelId);

            if (persistables.Count > 0)
            {
                return persistables[0].vehicleSubTypeId;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Builds a VehicleModel from one vehicle_model row, or returns null when the id has no
        /// row. Each numeric id is turned into text and handed to EnumTable.ConvertToEnumClass for
        /// the matching enum type.
        /// </summary>
        public static VehicleModel GetVehicleModel(int modelId)
        {
            Persistables persistable = EquipmentDatabase.Instance.Query<Persistables>(
                "SELECT * FROM vehicle_model where _id = " + modelId).FirstOrDefault();
            VehicleModel vehicleModel = null;
            if (persistable != null)
            {
                vehicleModel = new VehicleModel();
                vehicleModel.Type = (VehicleType)EnumTable.ConvertToEnumClass(typeof(VehicleType), persistable.vehicleTypeId.ToString() ?? "");
                vehicleModel.VehicleMake = (Manufacturer)EnumTable.ConvertToEnumClass(typeof(Manufacturer), persistable.manufacturerId.ToString() ?? "");
                vehicleModel.VehicleOptions = (VehicleOption)EnumTable.ConvertToEnumClass(typeof(VehicleOption), persistable.vehicleOptionId.ToString() ?? "");
                vehicleModel.AutopilotPlatformOptions = (AutopilotPlatformOptions)EnumTable.ConvertToEnumClass(typeof(AutopilotPlatformOptions), persistable.autopilotPlatformOptionId.ToString() ?? "");
                vehicleModel.Model = persistable.model;
                vehicleModel.VehicleSubType = (VehicleSubType)EnumTable.ConvertToEnumClass(typeof(VehicleSubType), persistable.vehicleSubTypeId.ToString() ?? "");
                // The series needs a second query through GetSeries, so it comes out null if
                // seriesId has no manufacturer_series row even though the model row exists.
                vehicleModel.VehicleSeries = GetSeries(persistable.seriesId);
            }

            return vehicleModel;
        }

        /// <summary>
        /// Copies the manufacturer_series row's id, series name and manufacturerId into a
        /// VehicleSeries; returns null when no row has that _id.
        /// </summary>
        public static VehicleSeries GetSeries(int seriesId)
        {
            Persistables persistable = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT * FROM manufacturer_series where _id = " + seriesId).FirstOrDefault();
            VehicleSeries series = null;            
            if (persistable != null)
            {
                series = new VehicleSeries();
                series.id = persistable._id;
                series.name = persistable.series;
                series.makeId = persistable.manufacturerId;
            }
            return series;
        }

        /// <summary>
        /// Returns the raw vehicle_model row for an id with no status filter, or null when there is
        /// none.
        /// </summary>
        public static Persistables GetVehicleModelData(int modelId)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
                "SELECT * FROM vehicle_model where _id = " + modelId);

            if (persistables.Count > 0)
                return persistables[0];
            else
                return null;
        }
     
        /// <summary>
        /// First collects the distinct seriesId values for released, non-renamed models of the type
        /// and manufacturer, then fetches those series rows with an IN clause and returns their
        /// names sorted.
        /// </summary>
        public static string[] GetVehicleSeries(int typeId, int manufacturerId)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT Distinct seriesId FROM vehicle_model where vehicleTypeId = " + typeId + " and manufacturerId = " + manufacturerId  + SelectionForNonRenamedVehicles + VehicleIsReleased
        );

            // Collect the _id values into a list
            List<int> ids = new List<int>();
            foreach (var persistable in persistables)
            {
                ids.Add(persistable.seriesId);
            }

            // Query the second table using the list of IDs
            List<Persistables> secondPersistable =
                EquipmentDatabase.Instance.Query<Persistables>(
                    "SELECT * FROM manufacturer_series where " + CreateSqlInClause("_id", ids));
            // The array is sized from the second query, so series ids that have no
            // manufacturer_series row simply do not appear.
            string[] arr = new string[secondPersistable.Count];
            int index = 0;
            foreach (var persistable in secondPersistable)
            {
                arr[index++] = persistable.series;
            }
            Array.Sort(arr);

            return arr;
        }

        /// <summary>
        /// Selects vehicleOptionId without DISTINCT, so the id list may repeat values; the IN
        /// clause in GetMatchesID still returns each vehicle_option row once.
        /// </summary>
        public static List<EnumTable> GetVehicleOptions(int typeId, int manufacturerId, int seriesId, string model)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT vehicleOptionId FROM vehicle_model where manufacturerId = " + manufacturerId + " and seriesId = " + seriesId + " and vehicleTypeId = " + typeId + " and model = ?" + SelectionForNonRenamedVehicles + VehicleIsReleased, model);

            // Collect the _id values into a list
            List<int> ids = new List<int>();
            foreach (var persistable in persistables)
            {
                ids.Add(persistable.vehicleOptionId);
            }
            return GetMatchesID(typeof(VehicleOption), "vehicle_option", ids);
        }
        /// <summary>
        /// Reads the name column by _id from any table; null when the id is absent. The name comes
        /// back as stored, with no trimming.
        /// </summary>
        public static string GetName(int id, string tableName)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT * FROM " + tableName + " where _id = " + id);
            if (persistables.Count > 0)
                return persistables[0].name;
            else
                return null;
        }

        /// <summary>
        /// Appends one space to the name before binding it, so "TRACTOR" matches a stored "TRACTOR
        /// " but not "TRACTOR" or " TRACTOR ". Returns -1 when nothing matches.
        /// </summary>
        public static int GetId(string name, string tableName)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
                "SELECT * FROM " + tableName + " where name = ? ", name + " ");

            if (persistables.Count > 0)
                return persistables[0]._id;
            else
                return -1;
        }
        /// <summary>
        /// Unlike the other choice lists, this query filters only on status and not on the renamed
        /// column, so platform options from renamed models are still offered.
        /// </summary>
        public static List<EnumTable> GetAutopilotPlatformOptions(int typeId, int manufacturerId, int seriesId, string model, int optionId)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
        "SELECT Distinct autopilotPlatformOptionId FROM vehicle_model where manufacturerId = " + manufacturerId + " and seriesId = " + seriesId + " and vehicleTypeId = " + typeId + " and vehicleOptionId = " + optionId + " and model = ?" + VehicleIsReleased, model);
            // Collect the _id values into a list
            List<int> ids = new List<int>();
            foreach (var persistable in persistables)
            {
                ids.Add(persistable.autopilotPlatformOptionId);
            }
            return GetMatchesID(typeof(AutopilotPlatformOptions), "autopilot_platform_option", ids);
        }

        /// <summary>
        /// Fetches rows from the given table whose _id is in the list, then trims and wraps their
        /// names as the given enum type; rows come back in database order, not list order.
        /// </summary>
        public static List<EnumTable> GetMatchesID( Type type, string TableName, List<int> ids)
        {
            // Query the second table using the list of IDs
            List<Persistables> secondPersistable =
                EquipmentDatabase.Instance.Query<Persistables>(
                    "SELECT * FROM " + TableName + " where " + CreateSqlInClause("_id", ids));
            return ConvertToEnumTables( type, secondPersistable);
        }

        public bool InsertVehicle()
        {
            return EquipmentDatabase.Instance.Insert(this) > 0;
        }

        /// <summary>
        /// Matches on the same six keys as GetModelId but returns the whole row; optionId and model
        /// are bound as parameters and the other ids are concatenated.
        /// </summary>
        public static Persistables GetAutopilotProfile ( int typeId, int manufacturerId, int seriesId, string model, int optionId, int autopilotPlatformOptionId)
        {
            // This overload does not filter on status. When several rows match, the first row
            // SQLite returns is used, and without ORDER BY that row is not fixed.
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
               "SELECT * FROM vehicle_model where vehicleTypeId = " + typeId + " and seriesId = " + seriesId 
               + " and autopilotPlatformOptionId = " + autopilotPlatformOptionId + " and vehicleOptionId = ? and model = ? and manufacturerId = " + manufacturerId, optionId, model);
            if (persistables.Count > 0)
                return persistables[0];
            else 
                return null;
        }


        /// <summary>
        /// Same query as GetVehicleModelData: the raw vehicle_model row for the id, or null.
        /// </summary>
        public static Persistables GetAutopilotProfile(int modelId)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
                "SELECT * FROM vehicle_model where _id = " + modelId);

            if (persistables.Count > 0)
                return persistables[0];
            else
                return null;
        }

        /// <summary>
        /// Returns only the data column of one autopilot_profile row, or null when the id is
        /// absent.
        /// </summary>
        public static string GetAutopilotProfileData(int profileId)
        {
            List<Persistables> persistables = EquipmentDatabase.Instance.Query<Persistables>(
               "SELECT data FROM autopilot_profile where _id = " + profileId);

            if (persistables.Count > 0)
                return persistables[0].data;
            else
                return null;
        }

        public static int InsertAutopilotProfile(string TableName, List<int> ids)
        {
            return -1;
        }

        /// <summary>
        /// Joins the ids with commas and no spaces: "_id" with [3, 7, 9] gives "_id in (3,7,9)",
        /// and an empty list gives "_id in ()". The ids are ints, so every value is written as
        /// digits.
        /// </summary>
        public static String CreateSqlInClause(string columnName, List<int> matchingIds)
        {
            StringBuilder inClause = new StringBuilder();
            inClause.Append(columnName);
            inClause.Append(" in (");

            int length = matchingIds.Count;
            for (int ndx = 0; ndx < length; ndx++)
            {
                inClause.Append(matchingIds[ndx]);
                // The comma is added only between items, so the last id is followed directly by
                // the closing parenthesis.
                if (ndx < length - 1)
                {
                    inClause.Append(",");
                }
            }

            inClause.Append(")");
            return inClause.ToString();
        }

        /// <summary>
        /// Nullable because it stays null until a handler subscribes; NotifyPropertyChanged checks
        /// for that before invoking.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The name argument is supplied by the setters above; if it is omitted, CallerMemberName
        /// fills in the calling member's name.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
