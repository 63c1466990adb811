/*
 * Fills the equipment database as an Android WorkManager job, showing a notification while it runs
 * and recording progress in a preference flag. DoWork posts the notification and calls
 * PerformDBinserting. PerformDBinserting loads the static Persistables map of table names to enum
 * types. It then creates and fills any missing enum tables, runs a subschema script and creates
 * the remaining tables if absent. DBInfo's load status is false during the fill and becomes true
 * only at its end.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Work;
using Java.IO;
using File = Java.IO.File;
using System;
using System.Collections.Generic;
using Shifter.Database;
using Shifter.Database.Model;
using System.Linq;
using System.Text;
using Shifter.Util;
using ShifterApp.Translation;
using ShifterApp.Platforms.Utils;

namespace ShifterApp
{
    public class DatabaseInitializationWorker : Worker
    {
        private const int NotificationId = 1;
        private const string ChannelId = "DatabaseInitializationChannel";
        public const string DatabaseFilename = "equipment.db";

        /// <summary>
        /// Each read creates the folder under the app data directory if it is missing, so callers
        /// get a path whose directory exists, though the database file itself may not exist yet.
        /// </summary>
        public static string DatabasePath
        {
            get
            {
                string docFolder = System.IO.Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "ToolBoxPlus/Database");
                if (!System.IO.Directory.Exists(docFolder))
                {
                    System.IO.Directory.CreateDirectory(docFolder);
                }
                return System.IO.Path.Combine(docFolder, DatabaseFilename);
            }
        }


        public DatabaseInitializationWorker(Context context, WorkerParameters workerParams)
        : base(context, workerParams)
        {
        }

        /// <summary>
        /// Runs on a WorkManager background thread. The flag reads "Running" while it works and
        /// "Finished" only after a successful run; on failure it stays "Running" and the
        /// notification is still removed.
        /// </summary>
        public override Result DoWork()
        {
            // Code to initialize the database

            string status = PreferenceManager.GetString(Constants.DatabaseInitWorkerCalled, "NotStarted");
            // The flag is read before it is overwritten with "Running", so the log shows what an
            // earlier run left, for example "Running" after a run that failed or was stopped.
            FileLoggerImp.Instance.LogAndFlush("status is : " + status);

            FileLoggerImp.Instance.LogAndFlush("Dowork called");
            ShowNotification(); // Show notification when the method starts
            PreferenceManager.SetString(Constants.DatabaseInitWorkerCalled, "Running");

            try
            {
                PerformDBinserting();
                HideNotification(); // Hide notification when the work is done
                PreferenceManager.SetString(Constants.DatabaseInitWorkerCalled, "Finished");
                return Result.InvokeSuccess();
            }
            catch (System.Exception ex)
            {
                // The load status stays false here, because PerformDBinserting sets it to true
                // only as its last step.
                FileLoggerImp.Instance.LogAndFlush("Exception in DatabaseInitializationWorker: " + ex.Message);
                HideNotification(); // Hide notification when the work is done
                return Result.InvokeFailure();
            }
        }

        private void ShowNotification()
        {
            NotificationManager notificationManager = (NotificationManager)ApplicationContext.GetSystemService(Context.NotificationService);
            // The channel created below and the builder use this same id, so the notification is
            // posted on that channel.
            string channelId = "ToolbocPlusChannel";

            // Notification channels exist only from Android 8.0 (API 26), so older versions skip
            // creating one.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channel = new NotificationChannel(channelId, ResourceLoader.Instance["notification_text"], NotificationImportance.High);
                if (notificationManager != null)
                {
                    notificationManager.CreateNotificationChannel(channel);
                }
            }

            var bigTextStyle = new NotificationCompat.BigTextStyle();
            bigTextStyle.BigText(ResourceLoader.Instance["notification_text"]);

            var builder = new NotificationCompat.Builder(ApplicationContext, channelId);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                builder.SetSmallIcon(2131165361);
                builder.SetColor(0x437B);
            }
            else
            {
                builder.SetSmallIcon(2131165361);
            }

            var notification = builder.SetContentTitle(ResourceLoader.Instance["app_name"])
                      .SetContentText(ResourceLoader.Instance["notification_text"])
                      .SetStyle(bigTextStyle)
                      .Build();

            notificationManager.Notify(NotificationId, notification);
        }

        private void HideNotification()
        {
            NotificationManager notificationManager = (NotificationManager)ApplicationContext.GetSystemService(Context.NotificationService);
            // NotificationId is the same id that ShowNotification posted with, so this removes
            // that notification.
            notificationManager.Cancel(NotificationId);
        }
        
        protected void PerformDBinserting()
        {
            // The status stays false until the end of the method, so any exception in between
            // leaves it false.
            DBInfo.SetDatabaseLoadStatus(false);
            FileLoggerImp.Instance.LogAndFlush("Database Service started to insert TED database");

            // Persistables is static and Dictionary.Add throws on a duplicate key, so a second run
            // in the same process would fail without this Clear.
            Persistables.Clear();
            // Each key is a table name, and each value is an enum type whose members become that
            // table's rows.
            Persistables.Add("manufacturer", typeof(Manufacturer));
            Persistables.Add("Vehicle_type", typeof(VehicleType));
            Persistables.Add("vehicle_option", typeof(VehicleOption));
            Persistables.Add("autopilot_platform_option", typeof(AutopilotPlatformOptions));
            Persistables.Add("vehicle_sub_type", typeof(VehicleSubType));

            InitPersistablesTables();
            EquipmentDatabase.Instance.ExecuteDBScript("create_vehicle_model_subschema.sql");

            CreateTablesIfNotExist();


            DBInfo.SetDatabaseLoadStatus(true);
            FileLoggerImp.Instance.LogAndFlush("Database Service End");
        }


        /// <summary>
        /// The method returns true if the file already existed, and false after it creates a new
        /// empty file at DatabasePath.
        /// </summary>
        public bool CreateDatabaseIfNotExist()
        {
            File file = new File(DatabasePath);
            if (file.Exists() == false)
            {
                file.CreateNewFile();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each table is created only when it is missing, so running this again changes nothing.
        /// The DBInfo row is inserted only when its table is newly created.
        /// </summary>
        public static void CreateTablesIfNotExist()
        {
            if (EquipmentDatabase.Instance.DoesTableExist("Vehicle") == false)
            {
                EquipmentDatabase.Instance.CreateTable(typeof(Vehicle));
            }

            if (EquipmentDatabase.Instance.DoesTableExist("User_Autopilot_Profile") == false)
            {
                EquipmentDatabase.Instance.CreateTable(typeof(UserAutopilotProfile));
            }

            if (EquipmentDatabase.Instance.DoesTableExist("DBInfo") == false)
            {
                EquipmentDatabase.Instance.CreateTable(typeof(DBInfo));
                DBInfo.InsertOrUpdateDatabaseInfo();
            }
        }

        public static void InitPersistablesTables()
        {
            // A table that already exists is skipped entirely, so enum members added later never
            // reach it.
            foreach (var tableName in Persistables.Keys)
            {
                if (EquipmentDatabase.Instance.DoesTableExist(tableName) == false)
                {
                    EquipmentDatabase.Instance.CreateEnumTable(tableName);

                    // The Cast<int> step works for enums whose underlying type is int.
                    foreach (var value in Persistables[tableName].GetEnumValues().Cast<int>().ToArray())
                    {
                        // Each member becomes one row holding its value and name. A member with
                        // value 2 named X yields "insert into manufacturer values ( 2 , ' X ')",
                        // so the stored name has a space on each side.
                        EquipmentDatabase.Instance.ExecuteScript("insert into " + tableName +
                            " values ( " + value + " , ' " + Persistables[tableName].GetEnumName(value) + " ')");
                    }
                }
            }
        }
        /// <summary>
        /// This map is shared by PerformDBinserting, which fills it, and InitPersistablesTables,
        /// which reads it. Called on an empty map, InitPersistablesTables creates nothing.
        /// </summary>
        public static Dictionary<string, Type> Persistables = new Dictionary<string, Type>();
    }
}
