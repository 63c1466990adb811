/*
 * Collects the app's shared literals in one class for other code to use by name: preference keys,
 * user-facing texts, device and tap identifiers, folder and file names, event keys and numeric
 * defaults. Almost every member is a const, which C# copies into each referencing site at compile
 * time, so a changed value takes effect only where that code is rebuilt. CurrentLogFileName,
 * OldLogFileName, MaxFileSize and DatabaseInitWorkerCalled are plain static fields instead, so
 * code can reassign them at runtime and readers see the latest value. Nothing enforces distinct
 * values, and several names below share the same string.
 */
using Shifter.Database.Model;
using Shifter.Models;
using Math = System.Math;

namespace Shifter.Util
{
    public class Constants
    {
        /// <summary>
        /// CURRENT_APP_VERSION is the version value itself, while ApplicationVersion further down
        /// is only a preference key name; the two are not interchangeable.
        /// </summary>
        public const string CURRENT_APP_VERSION = "1.0";
        public const string PASSKEY = "<PASSKEY>";

        /*
         * Preference Constants
         */
        public const string UserName = "UserName";
        public const string Password = "Password";
        public const string IsLoggedIn = "IsLoggedIn";
        public const string Server = "Server";
        public const string ResellerOrgId = "ResellerOrgId";
        public const string Thor = "Thor";
        public const string ApplicationVersion = "ApplicationVersion";
        public const string AcceptedEULA = "AcceptedEULA";
        public const string Brimeto = "Brimeto";
        public const string UserInfo = "UserInfo";
        /// <summary>
        /// Key strings are not cased alike: Organizations holds 'organizations' and AppId holds
        /// 'appId', while most keys match their member name, so use the constant rather than
        /// retyping the key.
        /// </summary>
        public const string Organizations = "organizations";
        public const string OrganizationInfo = "OrganizationInfo";
        public const string AppId = "appId";
        /// <summary>
        /// OrgID ('orgID'), ResellerOrgId, CustomerOrgId and CurrentOrgId are four distinct key
        /// strings; a value kept under one is not found under another.
        /// </summary>
        public const string OrgID = "orgID";
        public const string CustomerOrgId = "customerOrgId";
        public const string CurrentOrgName = "CurrentOrgName";
        public const string CurrentOrgId = "CurrentOrgId";
        public const string CurrentMetrics = "CurrentMetrics";
        public const string ServerBaseURL = "ServerBaseURL";

        public const int RetryDelay = 200;//ms
        /// <summary>
        /// UIDelay is ten times RetryDelay (2000 against 200). Unlike RetryDelay it has no unit
        /// note, so check how it is used before assuming milliseconds.
        /// </summary>
        public const int UIDelay = 2000;

        /// <summary>
        /// NA is 'NA' with no slash, unlike NOT_APPLICABLE ('N/A') in the auto-cal group, so text
        /// compared with one will not equal the other.
        /// </summary>
        public const string NA = "NA";
        public const string ControllerType = "ControllerType";
        /// <summary>
        /// SerialNumber is the label 'Serial Number'; serial_number in the beacon device group is
        /// the short key 'SN'.
        /// </summary>
        public const string SerialNumber = "Serial Number";
        public const string EmailContactSupport = "support@helpdesk.example";
        /// <summary>
        /// The two display lines are kept as separate strings, 'No Response' and 'Received', not
        /// one text with a line break.
        /// </summary>
        public const string DisplayLineOne = "No Response";
        public const string DisplayLineTwo = "Received";
        public const string LineNo = "Line No";
        public const string X = "X";
        public const string Y = "Y";
        public const string UnableToCompleteUpdate = "Unable to complete update.";


        /*
         * String Constants
         */

        //Role and permissions
        public const string DealerPortal = "DealerPortal.User";
        public const string ManagementConsole = "ManagementConsole.BrimetoAdminAccess";

        //Home screen fragment constants
        public const string InfoIcon = "InfoIcon";
        public const string AddVehicle = "AddVehicle";
        //Tools screen fragment constants
        public const string Appcentral = "App Central";
        public const string Licenses = "Licenses";
        public const string UpdateFirmware = "Update Firmware";
        public const string AgRemote = "AgRemote";
        //Settings screen fragment constants
        public const string Autopilot = "Autopilot";
        public const string Vehicle = "Vehicle";

        //App Central
        public const string AppCentralPackage = "com.brimeto.vending";
        /// <summary>
        /// ActivityName begins with the same text as AppCentralPackage but is written out in full,
        /// so changing the package constant does not change it; edit both together.
        /// </summary>
        public const string ActivityName = "com.brimeto.vending.licensing.LicenseActivity";

        //License Management page constants
        public const string InstallFile = "Install a file";

        //License page import options
        public const string Scan = "Scan";
        public const string Paste = "Paste";
        public const string Region = "Region";
        public const string New = "New";

        //Constants For Validation
        public const string Http = "http";
        /// <summary>
        /// Https starts with the Http text, so a prefix test against Http also accepts https
        /// addresses; test Https first when the two must be told apart.
        /// </summary>
        public const string Https = "https";
        public const string AddLicense = "AddLicense";
        public const string ScanQRCode = "Scan QRCode";
    
        public const string ClipBoard = "clip-board";
        public const string LicenseStart = "licenseStart";
        public const string LicenseEnd = "licenseEnd";

        public const string CursorAnimation = "CursorAnimation";


        /*
         * Vehicle Constants
         */

        public const string Vehicle_type = "Vehicle_type";
        public const string VehicleType_COMBINE = "Combine";
        public const string VehicleType_DRAINAGE_MACHINE = "Drainage Machine";
        public const string VehicleType_FLOATER = "Floater";
        public const string VehicleType_HARVESTER = "Harvester";
        public const string VehicleType_OTHER = "Other";
        public const string VehicleType_RICE_TRANSPLANTER = "Rice Transplanter";
        public const string VehicleType_SPRAYER = "Sprayer";
        /// <summary>
        /// Member names and values can differ: VehicleType_SWATHER_WINDROWER holds only 'Swather',
        /// so compare against the constant rather than a string built from the member name.
        /// </summary>
        public const string VehicleType_SWATHER_WINDROWER = "Swather";
        public const string VehicleType_TRACTOR_2WD_MFWD = "Tractor - 2WD/4WD-MFWD";
        public const string VehicleType_TRACTOR_4WD = "Tractor - Articulated 4WD";
        public const string VehicleType_TRACTOR_TRACKED = "Tractor - Tracked";
        public const string VehicleType_TRUCK = "Truck";
        public const string VMS = "vms";

        public const string error = "ERROR";

        // Auto Cal Constants
        public const string AutoCalInstructionsText = "Beware - during the Auto Cal routine the steering wheel will turn sharply. Be prepared for sudden vehicle movement and keep clear of the steering wheel. The Auto Cal routine is unable to detect and avoid obstacles.";
        /// <summary>
        /// The desired speed of about 3.00 kph/1.8 mph is literal text inside this message and does
        /// not follow the desired-speed tap, so it has to be edited by hand if that speed changes.
        /// </summary>
        public const string AutoCalInstructionsText2 = "Drive the machine on open flat ground at the indicated desired speed (approximately 3.00 kph/1.8 mph). If necessary the Auto Cal routine can be paused by turning the steering wheel to allow the vehicle to be re-positioned, and then resumed using Start, and will also work in reverse as well as forwards.";
        public const string AutoCalInstructionsLabel = "Auto Cal Instruction";
        public const string Calibrate = "Calibrate";
        /// <summary>
        /// Despite its name, AUTOCALSTATE is the text 'Engage', not one of the digit state codes
        /// defined further down.
        /// </summary>
        public const string AUTOCALSTATE = "Engage" ;

        public const string unitValue = "kph";
        public const string NOT_APPLICABLE = "N/A";
        /// <summary>
        /// Auto Cal commands are digit strings, not ints: reset '0', start '1', pause '2'. The same
        /// digits reappear as state codes below, so '1' means start as a command but initialising
        /// as a state, and only the context tells them apart.
        /// </summary>
        public const string AUTOCAL_RESET = "0";
        public const string AUTOCAL_START = "1";
        public const string AUTOCAL_PAUSE = "2";
        /// <summary>
        /// STEERING_OVERRIDE is declared as a byte, unlike the string codes around it, so comparing
        /// it with them needs a conversion first.
        /// </summary>
        public const byte STEERING_OVERRIDE = 8;
        public const string speedFast = "Fast";
        public const string speedSlow = "Slow";
        public const string speedOk = "Speed Ok";

        /// <summary>
        /// AUTO_CAL_DIAGNOSTICS_COMMAND and AUTOPILOT_AUTO_CAL_COMMAND_TAP hold the same tap name,
        /// so either constant addresses the same tap.
        /// </summary>
        public const string AUTO_CAL_DIAGNOSTICS_COMMAND = "acdcmd";
        public const string AUTOPILOT_AUTOCAL_TOTAL_STATE_TAP = "acdtns";
        public const string AUTOPILOT_AUTOCAL_COMPATIBLE_TAP = "acdsc";
        public const string AUTOPILOT_AUTO_CAL_COMMAND_TAP = "acdcmd";
        public const string AUTOPILOT_AUTO_CAL_DESIRED_SPEED_TAP = "acdsdv";
        public const string AUTOPILOT_AUTO_CAL_STEERING_DIRECTION_TAP = "acdsntd";
        public const string AUTOPILOT_AUTO_CAL_ENABLED_TAP = "acdse";
        public const string AUTOPILOT_AUTO_CAL_APPLY_RESULT_TAP = "acdsar";
        public const string AUTOPILOT_AUTO_CAL_NAME_TAP = "acdsn";
        public const string AUTOPILOT_AUTO_CAL_SPEED_ARE_ABSOLUTE_TAP = "acdssaa";
        public const string AUTOPILOT_AUTO_CAL_MIN_SPEED_TAP = "acdsmv";
        public const string AUTOPILOT_AUTO_CAL_MAX_SPEED_TAP = "acdsxv";

        public const string AUTOPILOT_AUTO_CAL_ENGAGED_TAP = "ROSystemState";
        public const string AUTOPILOT_AUTO_CAL_SPEED_TAP = "ROSpeed";
        public const string AUTOPILOT_AUTO_CAL_MEASURED_STEERING_ANGLE_TAP = "ROMeasSteeringAngleScaled";
        public const string AUTOPILOT_AUTO_CAL_PERCENTAGE_COMPLETE_TAP = "acdpc";
        public const string AUTOPILOT_AUTO_CAL_CURRENT_STATE_TAP = "acdcs";
        public const string AUTOPILOT_AUTO_CAL_STATUS_TAP = "acdss";
        public const string AUTOPILOT_AUTO_CAL_ERROR_TAP = "acdseid";
        public const string AUTOPILOT_AUTO_CAL_SET_ACCESS_ID_TAP = "acdsaid";

        /// <summary>
        /// Auto Cal states run in order from '0' for not started to '4' for done. They are strings,
        /// so a numeric test such as 'at least running' needs parsing first.
        /// </summary>
        public const string AUTO_CAL_NOT_STARTED = "0";
        public const string AUTO_CAL_INITIALISING = "1";
        public const string AUTO_CAL_INITIALISED = "2";
        public const string AUTO_CAL_RUNNING = "3";
        public const string AUTO_CAL_DONE = "4";

        public const int TIMER_INTERVAL = 1000;
        public const string DESIRED_SPEED = "DesiredSpeed";
        public const string MEASUREDSTEERINGANGLE = "MeasuredSteeringAngle";
        public const string STATUS = "Status";
        public const string SPEEDSTATE = "SpeedState";
        public const string MEASUREDSPEED = "MeasuredSpeed";
        public const string TURN_DIRECTION = "TurnDirection";
        public const string SPEED_RANGE = "SpeedRange";

        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_NAME = "acdsudn";
        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_ACCESS_ID = "acdsudaid";
        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_EST_ACCESS_ID = "acdsudeaid";
        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_NUM_EST = "acdsudne";
        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_EST_TIMESTAMP = "acdsudetm";
        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_EST_VALUE = "acdsudev";
        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_EST_SRC_NAME = "acdsudesn";
        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_EST_ACCY_RANK = "acdsudear";
        public const string TAP_LABEL_AUTO_CAL_DIAGNOSTICS_NUM_SUMMARY_DATA = "acdnsud";

        /// <summary>
        /// Column numbers start at 1, not 0.
        /// </summary>
        public const int COLUMN_ONE = 1;
        public const int COLUMN_TWO = 2;

        public const string MILLISECONDS_ABBREV = "ms";
        /// <summary>
        /// ANGULARVELOCITY_DEGREES is a bare degree sign; the rate form with '/s' is
        /// ANGULARVELOCITY_DEGREES_PER_SECOND.
        /// </summary>
        public const string ANGULARVELOCITY_DEGREES = "°";
        public const string ANGULARVELOCITY_DEGREES_PER_SECOND = "°/s";

        /*
         * Diagnostic Constants
         */
        public const string APP_FOLDER_NAME = "ToolBoxPlus";
        /// <summary>
        /// The log, config and database paths repeat APP_FOLDER_NAME as literal text joined with
        /// '/', so renaming the app folder means editing all four constants.
        /// </summary>
        public const string LOG_FOLDER_NAME = "ToolBoxPlus/logs";
        public const string CONFIG_FOLDER_NAME = "ToolBoxPlus/APConfig";
        /// <summary>
        /// These are static fields, not const, so the names can be changed at runtime. They differ
        /// only in the digit before '.txt': 0 for the current file and 1 for the old one.
        /// </summary>
        public static string CurrentLogFileName = "ToolboxPlus.0.txt";
        public static string OldLogFileName = "ToolboxPlus.1.txt";
        /// <summary>
        /// 2 * 1024 * 1024 is 2,097,152 bytes, more than MAXFILESIZE's 2,000,000 in the mail group;
        /// the two are separate limits, not one size written twice.
        /// </summary>
        public static long MaxFileSize = 2 * 1024 * 1024; // 2 mb
        public const string DATABASE_FOLDER_NAME = "ToolBoxPlus/Database";

        //Mail related constants
        public const string FILENAME = "toolboxplus_logs.txt";
        public const int MAXFILESIZE = 2000000;
        public const string SUPPORT_MAIL = "tbp_support@mail.example";
        public const string MAIL_SUBJECT = "Diagnostics Information";
        public const string MAIL_TEXT = "Attached is the Toolbox+ log file.";

        /// <summary>
        /// DatabaseInitWorkerCalled holds its own name as its value and, being static rather than
        /// const, can be reassigned.
        /// </summary>
        public static string DatabaseInitWorkerCalled = "DatabaseInitWorkerCalled";

        /*
         * Beacon Constants
         */
        public const string Beacon = "Beacon";
        public const string Alias = "alias";
        public const string MacAddress = "mac";
        public const string BeaconId = "beaconId";
        public const string LabelId = "labelId";
        public const string Powermode = "powermode";
        public const string TxPower = "txpower";
        public const string AdvInterval = "advinterval";
        public const string ACC_FS = "accFs";
        public const string ACC_ODR = "accOdr";
        public const string ACC_Statistics_RMS_Interval = "accrmsinterval";
        public const string ACC_Statistics_Min_Max_Interval = "accminmaxinterval";
        public const string Activity_Debounce = "activityDebounce";
        public const string Activity_KeepActive = "activityKeepActive";
        public const string Activity_Threshold = "activityThs";
        public const string URL = "url";

        public const string Firmware_Version = "fwversion";
        public const string Active_slots = "activeslots";
        public const string Hardware_version = "hwversion";
        /// <summary>
        /// Label_Id repeats LabelId above; both hold 'labelId', so either name refers to the same
        /// key.
        /// </summary>
        public const string Label_Id = "labelId";
        public const string Current_Id_Rotation = "currenteidrotation";
        public const string Temperature = "temperature";
        public const string UId = "uid";
        public const string Adv_Count = "advCount";
        public const string rssi = "rssi";
        public const string Packet_Count = "packetcount";
        public const string E_id_counter = "eidcounter";
        public const string Battery_Voltage = "batteryVoltage";
        public const string Uptime = "uptime";
        public const string accelerometerhw = "accelerometerhw";
        public const string SecondCount = "secondCount";

        /// <summary>
        /// The SET_ strings differ from the keys of the same setting above. For example, ACC_FS is
        /// 'accFs' but SET_ACC_FS is 'fullscale', so the two groups cannot be swapped.
        /// </summary>
        public const string SET_ACC_FS = "fullscale";
        public const string SET_ACC_ODR = "odr";
        public const string SET_ACC_Statistics_RMS_Interval = "rmsinterval";
        public const string SET_ACC_Statistics_Min_Max_Interval = "minmaxinterval";
        public const string SET_Activity_Debounce = "debounce";
        public const string SET_Activity_KeepActive = "keepactive";
        public const string SET_Activity_Threshold = "threshold";
        /// <summary>
        /// SET_URL and URL above both hold 'url'; this is the only SET_ entry whose plain
        /// counterpart has the same string.
        /// </summary>
        public const string SET_URL = "url";
        public const string SET_SCHEME_PREFIX = "schemeprefix";

        /// <summary>
        /// Power mode entries are display labels with spaces and capitals, such as 'Beacon On', so
        /// matches need the exact text.
        /// </summary>
        public const string PowerMode_On = "On";
        public const string PowerMode_Off = "Off";
        public const string PowerMode_BeaconOn = "Beacon On";
        public const string PowerMode_BeaconOff = "Beacon Off";
        public const string PowerMode_Config = "Configure";
        public const string PowerMode_ReadStatus = "Read Status";

        // Beacon Device Info Constants
        public const string serial_number = "SN";
        /// <summary>
        /// fwversion repeats Firmware_Version; both hold 'fwversion'.
        /// </summary>
        public const string fwversion = "fwversion";
        public const string NAVCONTROLLERIII = "NavController III";
        public const string NavControllerII = "NavController II";
        public const string NAV500 = "NAV-500";
        public const string NAV900 = "NAV-900";
        public const string NAV960 = "NAV-960";
        public const string AG482 = "AG-482";
        public const string SHIFTER = "SHIFTER";
        public const string NICKEL = "NICKEL";
        public const string CERES = "CERES";
        public const string SITO = "SITO";
        /// <summary>
        /// ENGLISH is the two-letter ISO 639-1 language code, not a display name.
        /// </summary>
        public const string ENGLISH = "en";

        //Firebase Constants
        public const string Firebase_EventName = "content_tbplus_events";
        /// <summary>
        /// Event keys are lower snake_case except the two device-connection keys, which hold
        /// camelCase text ('deviceConnection').
        /// </summary>
        public const string Firebase_ContentAction = "content_action";
        public const string Firebase_ContentData = "content_data";
        public const string Firebase_ContentDetails = "content_details";
        public const string Firebase_ContentType = "content_type";
        public const string Firebase_ContentValue = "content_value";
        public const string Firebase_ContentUnits = "content_units";
        public const string Firebase_ContentResponse = "content_response";
        public const string Firebase_ContentOperation = "content_operation";
        public const string Firebase_ContentCount = "content_count";
        public const string Firebase_LoginAction = "login_action";
        public const string Firebase_DeviceConnection_Action = "deviceConnection_action";
        public const string Firebase_DeviceConnection = "deviceConnection";
        public const string Firebase_DeviceType = "device_type";
        public const string Firebase_DeviceState = "device_state";
        public const string Firebase_DeviceName = "device_name";
        public const string Firebase_Action_view = "view";



        /*
         * Numeric Constants
         */
        public const int DEFAULT_ADV_INTERVAL_MS = 1500;
        /// <summary>
        /// Numeric defaults carry their unit in the name suffix: MS milliseconds, S seconds, HZ
        /// hertz, G multiples of gravity, DBM decibel-milliwatts. For example,
        /// DEFAULT_ADV_INTERVAL_MS of 1500 is 1.5 seconds.
        /// </summary>
        public const int DEFAULT_RMS_INTERVAL_S = 1;
        public const int DEFAULT_MINMAX_INTERVAL_S = 1;
        public const int DEFAULT_ODR_INTERVAL_HZ = 1;
        public const int DEFAULT_FS_INTERVAL_G = 2;
        public const int DEFAULT_TX_POWER_DBM = 4;


        public const int DEFAULT_DELAY_PACKET_MS = 500;
        public const int SWITCH_PRESS_TO_DISPLAY_CONTENT = 4;


        /// <summary>
        /// Colors are six-digit '#RRGGBB' hex strings with no alpha byte.
        /// </summary>
        public const string COLOR_RED = "#FF0000";
        public const string COLOR_GREEN = "#5E9331";


        public const string NONE = "None";
    }
}
