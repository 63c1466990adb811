/*
 * Drives an auto-calibration run through the shared APPacketParser singleton. Before each command
 * and each poll, this parser's decoder delegate is installed so that the replies come back here. A
 * threading Timer posts every tick to the main thread, so Poll and the decoding of replies both
 * run on the UI thread. IsAutocalRunning gates both polling and decoding: start sets it, while
 * pause, reset and the done state clear it. The delegates are called with DynamicInvoke, so their
 * parameters must match what is passed: a dictionary, a double with a bool, and a bool.
 */
using System;
using System.Globalization;
using System.Text;
using Shifter.DependencyInterface;
using Shifter.Tsip;
using Shifter.Util;
using ShifterApp.Helpers;

namespace Shifter.Parser
{
    /// <summary>
    /// Runs the autopilot's auto calibration: start, pause and reset are written to the command TAP,
    /// and while a run is engaged the readings, the percentage and the state are read every
    /// TIMER_INTERVAL together with a heartbeat, whose reply tells of a manual steering override.
    /// State AUTO_CAL_DONE ends the run.
    /// </summary>
    public class AutocalibrationPacketParser
    {
        public static AutocalibrationPacketParser Instance => instance ??= new AutocalibrationPacketParser();
        private static AutocalibrationPacketParser instance;

        private delegate void TSIPResponseDelegate(TSIPPacket packet);
        /// <summary>
        /// Kept in a field so the same delegate instance is handed to APPacketParser on every call.
        /// </summary>
        private TSIPResponseDelegate tsipResponseDelegate;
        /// <summary>
        /// Gets a one-entry dictionary per reply, keyed by the ReadingTaps value, such as STATUS
        /// mapped to the reply's value.
        /// </summary>
        private Delegate TapValuesDelegate;
        private Delegate ProgressPercentDelegate;
        private Delegate CalibrationFinishDelegate;
        private Timer PollTimer;
        /// <summary>
        /// While false, Poll returns at once and every decoded reply is dropped.
        /// </summary>
        private bool IsAutocalRunning;

        /// <summary>
        /// The TAPs read on each tick that are shown as readings, with the key each is reported under.
        /// </summary>
        private readonly IDictionary<string, string> ReadingTaps = new Dictionary<string, string>
        {
            { Constants.AUTOPILOT_AUTO_CAL_DESIRED_SPEED_TAP, Constants.DESIRED_SPEED },
            { Constants.AUTOPILOT_AUTO_CAL_SPEED_TAP, Constants.MEASUREDSPEED },
            { Constants.AUTOPILOT_AUTO_CAL_MEASURED_STEERING_ANGLE_TAP, Constants.MEASUREDSTEERINGANGLE },
            { Constants.AUTOPILOT_AUTO_CAL_STATUS_TAP, Constants.STATUS },
            { Constants.AUTOPILOT_AUTO_CAL_STEERING_DIRECTION_TAP, Constants.TURN_DIRECTION }
        };

        public AutocalibrationPacketParser()
        {
            tsipResponseDelegate = new TSIPResponseDelegate(DecodeTSIPResponse);
        }

        public void SetTapValuesDelegate(Delegate tapValuesDelegate)
        {
            TapValuesDelegate = tapValuesDelegate;
        }

        public void SetProgressPercentDelegate(Delegate progressPercentDelegate)
        {
            ProgressPercentDelegate = progressPercentDelegate;
        }

        public void SetCalibrationFinishDelegate(Delegate calibrationFinishDelegate)
        {
            CalibrationFinishDelegate = calibrationFinishDelegate;
        }

        /// <summary>
        /// True while no run is engaged, so the page may be left.
        /// </summary>
        public bool IsAutocalComplete()
        {
            return !IsAutocalRunning;
        }

        public void StartAutocal()
        {
            // Installed before the command is sent, so the reply to it and to later reads reaches
            // DecodeTSIPResponse.
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
            SendCommand(Constants.AUTOCAL_START);
            IsAutocalRunning = true;
            // Disposes a timer left over from an earlier start, so two timers never poll at once.
            // The new timer first fires after one TIMER_INTERVAL, not at once.
            StopTimer();
            PollTimer = new Timer(_ => MainThread.BeginInvokeOnMainThread(Poll), null, Constants.TIMER_INTERVAL, Constants.TIMER_INTERVAL);
        }

        public void PauseAutocal()
        {
            // No further ticks are queued after this. A tick already posted to the main thread
            // finds the flag cleared and returns.
            StopTimer();
            IsAutocalRunning = false;
            SendCommand(Constants.AUTOCAL_PAUSE);
        }

        public void StartOverAutocal()
        {
            // Starting over is a plain reset; a new run needs StartAutocal again.
            ResetAutocal();
        }

        public void ResetAutocal()
        {
            StopTimer();
            IsAutocalRunning = false;
            SendCommand(Constants.AUTOCAL_RESET);
        }

        public void StopTimer()
        {
            PollTimer?.Dispose();
            PollTimer = null;
        }

        /// <summary>
        /// The operator took the wheel: the run ends as disengaged.
        /// </summary>
        public void SteeringOverrideDetection()
        {
            // True marks the run as ended by disengagement. The false passed when the done state
            // arrives marks normal completion.
            CalibrationFinishDelegate?.DynamicInvoke(true);
        }

        private void SendCommand(string command)
        {
            // The TAP name gets a trailing ':' and the value a leading space, so a start writes
            // "<command tap>:" with " " + AUTOCAL_START.
            APPacketParser.Instance.APSetTap(Constants.AUTOPILOT_AUTO_CAL_COMMAND_TAP + ":", " " + command);
        }

        private void Poll()
        {
            if (!IsAutocalRunning)
                return;
            // Reinstalled on each tick, so replies keep coming here even if the decoder was
            // replaced since the last tick.
            APPacketParser.Instance.SetTSIPResponseDecoderDelegate(tsipResponseDelegate);
            foreach (string tap in ReadingTaps.Keys)
            {
                APPacketParser.Instance.APGetTap(tap);
            }
            APPacketParser.Instance.APGetTap(Constants.AUTOPILOT_AUTO_CAL_PERCENTAGE_COMPLETE_TAP);
            APPacketParser.Instance.APGetTap(Constants.AUTOPILOT_AUTO_CAL_CURRENT_STATE_TAP);
            APPacketParser.Instance.SendHeartBeatCommand();
        }

        /// <summary>
        /// Replies are "name:value" text; quotes around the value are dropped.
        /// </summary>
        private void DecodeTSIPResponse(TSIPPacket packet)
        {
            if (!APConfigPacket.IsValidResponse(packet))
                return;
            byte[] responseValue = packet.ExtractResponseData();
            string[] result = Encoding.UTF8.GetString(responseValue, 0, responseValue.Length).Split(':');
            // A reply with no colon, or with extra colons inside its value, does not split into
            // exactly two parts and is dropped.
            if (result.Length != 2 || !IsAutocalRunning)
                return;
            // For example, "\"12.5\" " becomes "12.5".
            string value = result[1].Replace("\"", "").Trim();
            if (ReadingTaps.ContainsKey(result[0]))
            {
                TapValuesDelegate?.DynamicInvoke(new Dictionary<string, string> { { ReadingTaps[result[0]], value } });
            }
            else if (result[0].Equals(Constants.AUTOPILOT_AUTO_CAL_PERCENTAGE_COMPLETE_TAP) && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double percent))
            {
                // A percentage that is not an invariant-culture number is skipped; false always
                // goes with the percentage as the second argument.
                ProgressPercentDelegate?.DynamicInvoke(percent, false);
            }
            else if (result[0].Equals(Constants.AUTOPILOT_AUTO_CAL_CURRENT_STATE_TAP) && value.Equals(Constants.AUTO_CAL_DONE))
            {
                // Polling stops before the finish is reported, so no more reads go out once the
                // run is done.
                StopTimer();
                IsAutocalRunning = false;
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("Auto calibration done");
                CalibrationFinishDelegate?.DynamicInvoke(false);
            }
        }
    }
}
