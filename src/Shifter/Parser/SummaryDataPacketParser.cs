/*
 * Fetches autocalibration summary items from a device through TSIP key-value queries and turns
 * them into display rows. InitializeSummaryData makes DecodeTSIPResponse the packet decoder of
 * APPacketParser and asks for the item count. Every later query is sent from inside the reply
 * handler, so the walk is a chain of replies: select an access id, read its estimate count, then
 * its name and estimate id, then its source, value and accuracy, store the record, and move to the
 * next lower id. When the id drops below zero, UpdateResult groups the stored records into
 * SummaryDataModel rows and passes the list to the registered delegate. All progress is kept in
 * instance fields (current access id, the record being filled, the stored records), so those
 * fields belong to the walk in progress.
 */
using Newtonsoft.Json.Linq;
using Shifter.DependencyInterface;
using Shifter.Models;
using Shifter.Tsip;
using Shifter.Util;
using ShifterApp.Helpers;
using ShifterApp.Translation;
using System.Buffers;
using System.Globalization;

namespace Shifter.Parser
{
    public class SummaryDataPacketParser
    {
        /// <summary>
        /// Signature APPacketParser calls with each packet once this parser is registered as its
        /// decoder.
        /// </summary>
        private delegate void TSIPResponseDelegate(TSIPPacket packet);
        /// <summary>
        /// Built once in the constructor, so the same delegate instance is handed to APPacketParser
        /// on every InitializeSummaryData call.
        /// </summary>
        private TSIPResponseDelegate tsipResponseDelegate;
        /// <summary>
        /// Callback set through SetSummaryDataDelegate. UpdateResult invokes it with the finished
        /// row list as its single argument, so it must take one parameter that accepts a
        /// List&lt;SummaryDataModel&gt;. When it is null, the rows can only be read through
        /// GetSummaryDataValues.
        /// </summary>
        private Delegate SummaryDataDelegate;
        readonly string TAG = "SummaryDataImpl";
        /// <summary>
        /// Maps each reported item name to an enum member by position. The i-th string in
        /// summaryDataStrNames pairs with the i-th value that Enum.GetValues returns, and those
        /// values are ordered by number. Reordering either list changes which row a name lands in,
        /// and nothing reports the change.
        /// </summary>
        IDictionary<string, AutocalDiagnosticSummaryData> summaryDataStringDictionary =
            new Dictionary<string, AutocalDiagnosticSummaryData>();
        /// <summary>
        /// Completed records keyed by enum member, with one record per member; a later record for
        /// the same member replaces the earlier one. InitializeSummaryData clears it and
        /// UpdateResult reads it.
        /// </summary>
        IDictionary<AutocalDiagnosticSummaryData, AutoCalSummaryData> summaryData =
            new Dictionary<AutocalDiagnosticSummaryData, AutoCalSummaryData>();

        /// <summary>
        /// Names must match the device's reply text exactly once quotes are replaced and the string
        /// is trimmed. For example, a quoted BestPGain reply becomes BestPGain. A name that is not
        /// in this list makes the dictionary lookup in AddCurrentSummaryData throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly string[] summaryDataStrNames = new string[] {
       "MaxSlewRateLeft (deg/sec)",
        "MaxSlewRateRight (deg/sec)",
        "SlewDelayLeft (ms)",
        "SlewDelayRight (ms)",
        "MaxSteerAngle (deg)",
        "DeadZoneLeft",
        "DeadZoneRight",
        "MeasuredAngErr (%)",
        "BestPGain",
        "BestDGain",
        "Overshoot (%)",
        "ServoDelaySmallSignal (ms)",
        "ServoDelayLargeSignal (ms)",
        "WheelMotorAngPerTurnAvg",
        "WheelMotorAngPerTurnDiffLR",
        "RollOffset (deg)",
        "PitchOffset (deg)" };

        /// <summary>
        /// Holds the latest raw value text for every key HandleResponse receives, including keys it
        /// has no case for.
        /// </summary>
        IDictionary<string, string> summaryDataValues = new Dictionary<string, string>();
        /// <summary>
        /// Record assembled from the name, value, source and accuracy replies of one item. It is
        /// replaced with a fresh instance only after a valid record has been stored.
        /// </summary>
        AutoCalSummaryData currentData = new AutoCalSummaryData();

        /// <summary>
        /// Rows from the last UpdateResult; empty until the first walk finishes.
        /// </summary>
        private List<SummaryDataModel> dataList = new();

        /// <summary>
        /// Access id of the item being fetched. It starts at -1, and during a walk it counts down
        /// from count minus one to -1.
        /// </summary>
        int currentSummaryDataAccessId = -1;
        /// <summary>
        /// Estimate index that the acdsudeaid reply must match. It is set to 0 whenever a name
        /// arrives, so only an item's estimate 0 is read.
        /// </summary>
        int estimateAccessId = -1;
        /// <summary>
        /// Item count from the last acdnsud reply; it is used only to pick the starting id.
        /// </summary>
        private int totalNumOfSummaryData;
        /// <summary>
        /// Shared parser created on the first read of Instance. The constructor is public as well,
        /// so separate instances, each with its own state, can also exist.
        /// </summary>
        static SummaryDataPacketParser instance;
        public static SummaryDataPacketParser Instance
        {
            get
            {
                return instance ?? (instance = new SummaryDataPacketParser());
            }
        }

        /// <summary>
        /// Pairs names with enum members up front, so AddCurrentSummaryData can look names up with
        /// no further setup.
        /// </summary>
        public SummaryDataPacketParser()
        {
            tsipResponseDelegate = new TSIPResponseDelegate(DecodeTSIPResponse);
            List<AutocalDiagnosticSummaryData> list = Enum.GetValues(typeof(AutocalDiagnosticSummaryData))
            .Cast<AutocalDiagnosticSummaryData>().ToList();
            // Throws ArgumentOutOfRangeException if the enum has fewer members than there are
            // names, and ArgumentException on a duplicate name. Enum members beyond the name count
            // are left unmapped.
            for (int i = 0; i < summaryDataStrNames.Length; i++)
            {
                summaryDataStringDictionary.Add(summaryDataStrNames[i], list[i]);
            }
        }

        /// <summary>
        /// Turns a packet into a key-value pair and forwards it. A packet that fails
        /// IsValidResponse leaves resultString empty and is dropped. The text is split on ':' and
        /// needs exactly two non-empty parts. So acdnsud:3 is handled, while acdnsud: or a value
        /// that itself contains a colon is ignored, and no query follows it.
        /// </summary>
        private void DecodeTSIPResponse(TSIPPacket packet)
        {
            String resultString = "";
            //Get only key-value paired response
            if (APConfigPacket.IsValidResponse(packet))
            {
                var responseValue = packet.ExtractResponseData();
                resultString = System.Text.Encoding.UTF8.GetString(responseValue, 0, responseValue.Length);
                ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Received TSIP packet response data : " + resultString);
            }
            //Check is response is key-value paird then parse, otherwise skip
            if (!string.IsNullOrEmpty(resultString))
            {
                if (resultString.Contains(":"))
                {
                    string[] responseValues = resultString.Split(':');
                    if (responseValues.Length == 2)
                    {
                        if (!string.IsNullOrEmpty(responseValues[0]) && !string.IsNullOrEmpty(responseValues[1]))
                        {
                            HandleResponse(responseValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the key. Each case either stores a field of currentData or sends the next
        /// query, so this method is the state machine that drives the walk. Keys are matched
        /// exactly with no trimming, while a value may keep a leading space, which int.Parse and
        /// float.Parse accept. A value that does not parse throws out of this method, and no
        /// further query is sent.
        /// </summary>
        private void HandleResponse(string[] data)
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Key and Value pairs: " + data[0] + " " + data[1]);
            summaryDataValues[data[0]] = data[1];
            switch (data[0])
            {
                // Name reply: records the raw name, resets estimateAccessId to 0 and asks which
                // estimate the device has selected.
                case "acdsudn":
                    if (data[1] != null && data[1].Length > 0)
                    {
                        currentData.name = data[1];
                        estimateAccessId = 0;
                        APPacketParser.Instance.APGetTap("acdsudeaid");
                        // Quotes become spaces and the result is trimmed, so a quoted name can
                        // match an entry in summaryDataStrNames. A name made only of quotes ends
                        // up empty and later fails IsValid.
                        currentData.name = currentData.name.Replace('\"', ' ').Trim();
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Current name: " + currentData.name);
                    }
                    else
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " Skipping due to summarydataname validation failed");
                        SkipToNextSummaryItem();
                    }
                    break;

                // Value reply: parsed with a copy of the current culture whose decimal separator
                // is forced to '.', so 2.5 reads as 2.5 even in a culture that writes 2,5.
                case "acdsudev":
                    var culture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                    culture.NumberFormat.NumberDecimalSeparator = ".";
                    currentData.value = float.Parse(data[1],culture);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Current value: " + currentData.value.ToString());
                    break;

                // Source reply: stored as received, with no trimming.
                case "acdsudesn":
                    currentData.source = data[1];
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Current source: " + currentData.source);
                    break;

                // Accuracy is the last of the three queries sent by RequestSummaryData, and its
                // handler completes the record through AddCurrentSummaryData.
                case "acdsudear":
                    currentData.accuracy = int.Parse(data[1]);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Current accuracy: " + currentData.accuracy.ToString());
                    AddCurrentSummaryData();
                    break;

                // Estimate id reply: source, value and accuracy are fetched only when this equals
                // estimateAccessId, which is 0 after a name; otherwise the item is skipped.
                case "acdsudeaid":
                    var accessID = int.Parse(data[1]);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Current id: " + accessID.ToString());
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Current estimateAccessId: " + estimateAccessId.ToString());
                    if (accessID == estimateAccessId)
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Request Summary Data called");
                        RequestSummaryData();
                    }
                    else
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " Skipping due to Current id not equal to estimateAccessID");
                        SkipToNextSummaryItem();
                    }
                    break;

                // Access id reply: the walk proceeds only when the device reports the id that was
                // just set, so data from a different item is not read under this id. On a match,
                // the estimate count is requested.
                case "acdsudaid":
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Summary Data access id called");
                    var accessId = int.Parse(data[1]);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Summary Data access id " + accessId.ToString());
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "Current Summary Data access id " + currentSummaryDataAccessId.ToString());
                    if (accessId == currentSummaryDataAccessId)
                    {
                        APPacketParser.Instance.APGetTap("acdsudne");
                    }
                    else
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " Skipping due to Summary Data access id not equal to currentSummaryDataAccessId");
                        SkipToNextSummaryItem();
                    }
                    break;
                case "acdnsud":
                    // Items are walked from the highest access id down to 0. For a count of 3, ids
                    // 2, 1 and 0 are requested, and stepping to -1 builds the result. A count of 0
                    // or less requests nothing more and builds the (empty) result at once.
                    totalNumOfSummaryData = int.Parse(data[1]);
                    if (totalNumOfSummaryData > 0)
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " Number of summary data items: " + totalNumOfSummaryData.ToString());
                        currentSummaryDataAccessId = totalNumOfSummaryData - 1;
                        RequestSummaryDataByAccessId(currentSummaryDataAccessId);
                    }
                    else
                    {
                        UpdateResult();
                    }
                    break;
                // Estimate count reply: an item with at least one estimate goes on to its name; a
                // count of 0 or less skips the item.
                case "acdsudne":
                    var noOfEstimates = int.Parse(data[1]);
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "NoOfEstimates: " + noOfEstimates.ToString());
                    if (noOfEstimates > 0)
                    {
                        APPacketParser.Instance.APGetTap("acdsudn");
                    }
                    else
                    {
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " no estimates, go to next id");
                        ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " no estimates, go to next id");
                        SkipToNextSummaryItem();
                    }
                    break;
            }
        }
        /// <summary>
        /// Sends three queries back to back. Accuracy goes last because its reply triggers
        /// AddCurrentSummaryData. If replies come back in request order, source and value are
        /// already set when IsValid checks the record.
        /// </summary>
        private void RequestSummaryData()
        {
            APPacketParser.Instance.APGetTap("acdsudesn");
            APPacketParser.Instance.APGetTap("acdsudev");
            APPacketParser.Instance.APGetTap("acdsudear");
        }

        /// <summary>
        /// Abandons the current item and moves to the next lower id; reaching -1 ends the walk
        /// through UpdateResult. currentData is not reset here, so fields already filled for the
        /// skipped item stay until later replies overwrite them.
        /// </summary>
        private void SkipToNextSummaryItem()
        {
            currentSummaryDataAccessId--;
            RequestSummaryDataByAccessId(currentSummaryDataAccessId);
        }

        /// <summary>
        /// Either selects an item by sending its id with APSetTap or, for a negative id, ends the
        /// walk by building the result. The id is recorded before it is sent, so the acdsudaid
        /// reply can be compared with it.
        /// </summary>
        private void RequestSummaryDataByAccessId(int accessId)
        {
            if (accessId < 0)
            {
                UpdateResult();
                return;
            }
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " Request summary data by id " + accessId.ToString());
            SetCurrentAccessId(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_CURRENT_ACCESS_ID"], accessId);
            // Key and value are passed separately, and the value is the id with a leading space.
            APPacketParser.Instance.APSetTap("acdsudaid:", " " + accessId.ToString());
        }

        /// <summary>
        /// Records accessId as the item being fetched. The acdsudaid reply check,
        /// SkipToNextSummaryItem and AddCurrentSummaryData all read this field.
        /// </summary>
        private void SetCurrentAccessId(string label, int accessId)
        {
            currentSummaryDataAccessId = accessId;
        }

        /// <summary>
        /// Stores a complete record, steps down one id and requests that id. For example, with ids
        /// 2, 1 and 0, storing item 2 moves the walk on to id 1. If IsValid fails, nothing is
        /// stored, the id is not decremented and currentData is kept, so the same id is requested
        /// again.
        /// </summary>
        private void AddCurrentSummaryData()
        {
            if (currentData.IsValid())
            {
                // A name whose enum member is already stored replaces the old entry through Remove
                // and Add, keeping one record per member. The name lookup throws if the name is
                // not in summaryDataStrNames.
                if (!summaryData.Keys.Contains(summaryDataStringDictionary[currentData.name]))
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "CurrentData added :" + currentData.name);
                    summaryData.Add(summaryDataStringDictionary[currentData.name], currentData);
                }
                else
                {
                    ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "CurrentData added :" + currentData.name);
                    summaryData.Remove(summaryDataStringDictionary[currentData.name]);
                    summaryData.Add(summaryDataStringDictionary[currentData.name], currentData);
                }
                // A fresh record, so the next item's replies are not mixed with this one.
                currentData = new AutoCalSummaryData();
                currentSummaryDataAccessId--;
            }
            RequestSummaryDataByAccessId(currentSummaryDataAccessId);
        }

        /// <summary>
        /// Starts a walk. It clears the stored records, makes this parser the packet decoder of
        /// APPacketParser and asks for the item count; everything after that runs from
        /// HandleResponse. dataList, currentData and summaryDataValues are not cleared here.
        /// </summary>
        public void InitializeSummaryData()
        {
            summaryData?.Clear();
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
            APPacketParser.Instance.APGetTap("acdnsud");
        }

        /// <summary>
        /// Sets the callback that UpdateResult invokes; a later call replaces the earlier one.
        /// </summary>
        public void SetSummaryDataDelegate(Delegate summaryDataDelegate)
        {
            SummaryDataDelegate = summaryDataDelegate;
        }

        /// <summary>
        /// Returns the list object itself. UpdateResult assigns a new list rather than clearing
        /// this one, so a list obtained earlier keeps its old rows.
        /// </summary>
        public List<SummaryDataModel> GetSummaryDataValues()
        {
            return dataList;
        }

        /// <summary>
        /// Builds display rows from the stored records and hands them to the delegate. Paired
        /// measures are merged into one row, with one side in LeftData and the other in RightData:
        /// left and right slew rate, slew delay and dead zone, and small- and large-signal servo
        /// delay. Single measures put the estimate and accuracy in LeftData and the source in
        /// RightData. Rows follow the dictionary's enumeration order, and keys that match no case
        /// add no row.
        /// </summary>
        private void UpdateResult()
        {
            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " Update Result called");
            dataList = new List<SummaryDataModel>();
            // Records which pair members are already shown, so meeting the second key of a pair in
            // the loop does not add a duplicate row.
            ISet<AutocalDiagnosticSummaryData> addedKeys = new HashSet<AutocalDiagnosticSummaryData>();
            //Set the unit of Speed data
            string delayUnit = "ms";
            string speedUnit = "°/s";


            foreach (AutocalDiagnosticSummaryData key in summaryData.Keys)
            {
                AutoCalSummaryData value = summaryData[key];

                switch (key)
                {
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_LT:
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_RT:
                        // The row is built on whichever key of the pair is met first, and both
                        // sides are filled from summaryData, so the order of the two keys does not
                        // matter. If only one side is stored, the row has only that column.
                        if (!addedKeys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_LT)
                            && !addedKeys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_RT))
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_MAX_SLEW_LIMIT"]);
                            if (summaryData.Keys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_LT))
                            {
                                AutoCalSummaryData summaryDataLeft = summaryData[AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_LT];
                                if (summaryDataLeft != null)
                                {
                                    // The format '{0:0.0}' with no provider uses the current
                                    // culture and one decimal: 12.34 becomes 12.3, or 12,3 in a
                                    // comma culture. The single-measure rows use en-US and '0.0#'
                                    // instead.
                                    string leftData = string.Format("{0:0.0}", summaryDataLeft.value) + " " + speedUnit;
                                    model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_LEFT"] + leftData;
                                    AppendAccuracyGrade(model, 1, summaryDataLeft.accuracy);
                                    // The source line follows the accuracy line appended just
                                    // before it, so the column reads value, accuracy, source from
                                    // top to bottom.
                                    model.LeftData = model.LeftData + "\n" + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + summaryDataLeft.source;
                                    addedKeys.Add(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_LT);
                                }
                            }
                            if (summaryData.Keys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_RT))
                            {
                                AutoCalSummaryData summaryDataRight = summaryData[AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_RT];
                                if (summaryDataRight != null)
                                {
                                    string rightData = string.Format("{0:0.0}", summaryDataRight.value) + " " + speedUnit;
                                    model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_RIGHT"] + rightData;
                                    AppendAccuracyGrade(model, 2, summaryDataRight.accuracy);
                                    model.RightData = model.RightData + "\n " + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + summaryDataRight.source;
                                    addedKeys.Add(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_SLEW_RATE_RT);
                                }
                            }
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + " Update summary added max slew rate");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_LT:
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_RT:
                        if (!addedKeys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_LT)
                            && !addedKeys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_RT))
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SLEW_LIMIT_DELAY"]);
                            if (summaryData.Keys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_LT))
                            {
                                AutoCalSummaryData summaryDataLeft = summaryData[AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_LT];
                                if (summaryDataLeft != null)
                                {
                                    string leftData = string.Format("{0:0.0}", summaryDataLeft.value) + " " + delayUnit;
                                    model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_LEFT"] + leftData;
                                    AppendAccuracyGrade(model, 1, summaryDataLeft.accuracy);
                                    model.LeftData = model.LeftData + "\n" + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + summaryDataLeft.source;
                                    addedKeys.Add(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_LT);
                                }
                            }
                            if (summaryData.Keys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_RT))
                            {
                                AutoCalSummaryData summaryDataRight = summaryData[AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_RT];
                                if (summaryDataRight != null)
                                {
                                    string rightData = string.Format("{0:0.0}", summaryDataRight.value) + " " + delayUnit;
                                    model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_RIGHT"] + rightData;
                                    AppendAccuracyGrade(model, 2, summaryDataRight.accuracy);
                                    model.RightData = model.RightData + "\n" + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + summaryDataRight.source;
                                    addedKeys.Add(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SLEW_DELAY_RT);
                                }
                            }
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added slew delay");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MAX_STEERING_ANG:
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_MAX_STEERING_ANGLE"]);
                            // The format '0.0#' in en-US gives one or two decimals with a '.'
                            // separator: 3 becomes 3.0 and 3.456 becomes 3.46.
                            var estimate = string.Format(new CultureInfo("en-US"), "{0:0.0#}", value.value) + " °";
                            model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ESTIMATE"] + estimate;
                            AppendAccuracyGrade(model, 1, value.accuracy);
                            model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + value.source;
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added max steering angle");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_LT:
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_RT:
                        if (!addedKeys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_LT)
                          && !addedKeys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_RT))
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_AUTOMATED_STEERING_DEADZONE"]);
                            if (summaryData.Keys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_LT))
                            {
                                AutoCalSummaryData summaryDataLeft = summaryData[AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_LT];
                                if (summaryDataLeft != null)
                                {
                                    // Dead-zone values are shown with no unit.
                                    var leftData = string.Format("{0:0.0}", summaryDataLeft.value);
                                    model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_DEADZONES_LEFT"] + leftData;
                                    AppendAccuracyGrade(model, 1, summaryDataLeft.accuracy);
                                    model.LeftData = model.LeftData + "\n" + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + summaryDataLeft.source;
                                    addedKeys.Add(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_LT);
                                }
                            }
                            if (summaryData.Keys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_RT))
                            {
                                AutoCalSummaryData summaryDataRight = summaryData[AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_RT];
                                if (summaryDataRight != null)
                                {
                                    string rightData = string.Format("{0:0.0}", summaryDataRight.value);
                                    model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_DEADZONES_RIGHT"] + rightData;
                                    AppendAccuracyGrade(model, 2, summaryDataRight.accuracy);
                                    model.RightData = model.RightData + "\n" + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + summaryDataRight.source;
                                    addedKeys.Add(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_DEAD_ZONE_RT);
                                }
                            }
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added deadzones");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_MEASURED_ANG_ERR:
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_MEASURED_ANG_ERR"]);
                            var estimate = string.Format(new CultureInfo("en-US"), "{0:0.0#}", value.value) + " %";
                            model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ESTIMATE"] + estimate;
                            AppendAccuracyGrade(model, 1, value.accuracy);
                            model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + value.source;
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added angle error");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_BEST_P_GAIN:
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_BEST_PGAIN"]);
                            var estimate = string.Format(new CultureInfo("en-US"), "{0:0.0#}", value.value);
                            model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ESTIMATE"] + estimate;
                            AppendAccuracyGrade(model, 1, value.accuracy);
                            model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + value.source;
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added pgain");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_BEST_D_GAIN:
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_BEST_DGAIN"]);
                            var estimate = string.Format(new CultureInfo("en-US"), "{0:0.0#}", value.value);
                            model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ESTIMATE"] + estimate;
                            AppendAccuracyGrade(model, 1, value.accuracy);
                            model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + value.source;
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added dgain");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_STEERING_OVERSHOOT:
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_STEERING_OVERSHOOT"]);
                            var estimate = string.Format(new CultureInfo("en-US"), "{0:0.0#}", value.value) + " %";
                            model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ESTIMATE"] + estimate;
                            AppendAccuracyGrade(model, 1, value.accuracy);
                            model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + value.source;
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added steering overshoot");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_SS:
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_LS:
                        if (!addedKeys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_SS)
                            && !addedKeys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_LS))
                        {
                            // Small-signal delay goes in the left column and large-signal delay in
                            // the right, both with en-US two-decimal formatting and the ms unit.
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ROLL_OFFSET_SERVO_RESPONSE_DELAY"]);
                            if (summaryData.Keys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_SS))
                            {
                                AutoCalSummaryData summaryDataLeft = summaryData[AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_SS];
                                if (summaryDataLeft != null)
                                {
                                    string leftData = string.Format(new CultureInfo("en-US"), "{0:0.0#}", summaryDataLeft.value) + " " + delayUnit;
                                    model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SMALL"] + leftData;
                                    AppendAccuracyGrade(model, 1, summaryDataLeft.accuracy);
                                    model.LeftData = model.LeftData + "\n" + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + summaryDataLeft.source;
                                    addedKeys.Add(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_SS);
                                }
                            }
                            if (summaryData.Keys.Contains(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_LS))
                            {
                                AutoCalSummaryData summaryDataRight = summaryData[AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_LS];
                                if (summaryDataRight != null)
                                {
                                    string rightData = string.Format(new CultureInfo("en-US"), "{0:0.0#}", summaryDataRight.value) + " " + delayUnit;
                                    model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_LARGE"] + rightData;
                                    AppendAccuracyGrade(model, 2, summaryDataRight.accuracy);
                                    model.RightData = model.RightData + "\n" + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + summaryDataRight.source;
                                    addedKeys.Add(AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_SERVO_RESPONSE_DELAY_LS);
                                }
                            }
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added delay signal");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_WHEEL_MOTOR_ANGLE_PER_TURN:
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["GUIDANCE_CALIBRATION_ANGLE_PER_TURN"]);
                            var estimate = string.Format(new CultureInfo("en-US"), "{0:0.0#}", value.value) + " °";
                            model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ESTIMATE"] + estimate;
                            AppendAccuracyGrade(model, 1, value.accuracy);
                            model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + value.source;
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added angle per turn");
                        }
                        break;
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_WM_ANGLE_PER_TURN_DIFF_L_R:
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_WM_ANGLE_PER_TURN_DIFF"]);
                            var estimate = string.Format(new CultureInfo("en-US"), "{0:0.0#}", value.value) + " °";
                            model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ESTIMATE"] + estimate;
                            AppendAccuracyGrade(model, 1, value.accuracy);
                            model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + value.source;
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added angle per turn diff");
                        }
                        break;
                    // Roll offset is shown with no unit.
                    case AutocalDiagnosticSummaryData.AUTO_CAL_DIAGNOSTICS_SUMMARY_DATA_ROLL_OFFSET:
                        {
                            var model = new SummaryDataModel(ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ROLL_OFFSET"]);
                            var estimate = string.Format(new CultureInfo("en-US"), "{0:0.0#}", value.value);
                            model.LeftData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ESTIMATE"] + estimate;
                            AppendAccuracyGrade(model, 1, value.accuracy);
                            model.RightData = ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_SOURCE"] + value.source;
                            dataList.Add(model);
                            ServiceHelper.GetService<IFileLogger>().LogAndFlush(TAG + "ffa update summary added roll offset");
                        }
                        break;
                }
            }
            // DynamicInvoke passes the list as the single argument. A delegate with a different
            // number of parameters or an incompatible parameter type makes it throw.
            SummaryDataDelegate?.DynamicInvoke(dataList);
        }

        /// <summary>
        /// Adds an accuracy line with a letter grade to one column. Accuracy 1 to 5 maps to A to E;
        /// for example, 3 appends the accuracy label followed by C on a new line. Any other
        /// accuracy adds nothing. Column 1 selects LeftData, and any other number selects
        /// RightData.
        /// </summary>
        private void AppendAccuracyGrade(SummaryDataModel model, int column, int accuracy)
        {
            string grade = "";
            switch (accuracy)
            {
                case 1:
                    grade = "A";
                    break;
                case 2:
                    grade = "B";
                    break;
                case 3:
                    grade = "C";
                    break;
                case 4:
                    grade = "D";
                    break;
                case 5:
                    grade = "E";
                    break;
                default:
                    return;
            }
            if (column == 1)
            {
                model.LeftData = model.LeftData + "\n"
                    + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ACCURACY"] + grade;
            }
            else
            {
                model.RightData = model.RightData + "\n"
                    + ResourceLoader.Instance["AUTOCAL_SUMMARY_DATA_ACCURACY"] + grade;
            }
        }

        /// <summary>
        /// Fields of one summary item, filled one reply at a time. The constructor's sentinel
        /// values mark the fields not yet received.
        /// </summary>
        private class AutoCalSummaryData
        {
            public string name;
            public float value;
            public string source;
            public int accuracy;

            public AutoCalSummaryData()
            {
                name = "";
                value = float.MaxValue;
                source = "";
                accuracy = -1;
            }

            public bool IsValid()
            {
                // A record counts as complete only when every field has changed from its sentinel:
                // a non-empty name and source, a value other than float.MaxValue and an accuracy
                // other than -1. An accuracy such as 0 or 6 passes here, even though
                // AppendAccuracyGrade shows no grade for it.
                return name.Length > 0 && value != float.MaxValue && source.Length > 0 && accuracy != -1;
            }
        }
    }
}
