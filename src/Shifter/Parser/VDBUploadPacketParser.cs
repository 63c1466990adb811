using System;
using System.Text;
using Shifter.DependencyInterface;
using Shifter.Tsip;
using Shifter.Util;
using ShifterApp.Helpers;
using ShifterApp.Translation;

namespace Shifter.Parser
{
    /// <summary>
    /// Sends a VDB or CFG file to the autopilot: a prepare request, then the file in 228-byte chunks,
    /// each sent once the one before is acknowledged, then the switch-VDB command. Selecting a vehicle
    /// also reports the result to the select-vehicle delegate.
    /// </summary>
    public class VDBUploadPacketParser : TSIPCodec.ITSIPHandler
    {
        public static VDBUploadPacketParser Instance => instance ??= new VDBUploadPacketParser();
        private static VDBUploadPacketParser instance;

        /// <summary>
        /// Unanswered requests are dropped by the link without notice, so a step that gets no reply
        /// in this time ends the upload as failed.
        /// </summary>
        private const int RESPONSE_TIMEOUT = 10000;
        /// <summary>
        /// Chunks are numbered from 0; the last one always carries this number.
        /// </summary>
        private const int LAST_PACKET_NUMBER = APBasePacket.AP_FILE_TRANSFER_LAST_PACKET_ID;
        /// <summary>
        /// A chunk reply echoes its packet number here, as download chunks do.
        /// </summary>
        private const int RESPONSE_PACKET_NUMBER_IDX = 5;

        private Delegate SelectVehicleDelegate;
        private Delegate ProgressDelegate;
        private Delegate UpdateProgressDelegate;
        private byte[][] Chunks;
        private int NextChunk;
        private int SentPacketNumber;
        private bool IsSelectVehicle;
        private Timer ResponseTimer;

        public void SetSelectVehicleDelegate(Delegate selectVehicleDelegate)
        {
            SelectVehicleDelegate = selectVehicleDelegate;
        }

        public void SetProgressDelegate(Delegate progressDelegate)
        {
            ProgressDelegate = progressDelegate;
        }

        public void SetUpdateProgressDelegate(Delegate updateProgressDelegate)
        {
            UpdateProgressDelegate = updateProgressDelegate;
        }

        public void APUploadVdbFile(string content, bool isSelectVehicle)
        {
            IsSelectVehicle = isSelectVehicle;
            // A chunk packet must carry a full chunk, so the last one is padded with zeros.
            Chunks = Encoding.UTF8.GetBytes(content).Chunk(APBasePacket.AP_FILE_TRANSFER_PACKET_SZ)
                .Select(chunk => chunk.Concat(new byte[APBasePacket.AP_FILE_TRANSFER_PACKET_SZ - chunk.Length]).ToArray()).ToArray();
            NextChunk = 0;
            // The replies come with packet id 0xBF, which APPacketParser takes until the upload ends.
            ServiceHelper.GetService<ICommunication>().AddTsipHandler(APBasePacket.AP_FILE_RESP_ID, this);
            Send(new APPrepareVDBUploadPacket());
        }

        public void ProcessReceivedPacket(TSIPPacket packet)
        {
            if (Chunks == null)
                return;
            if ((APPrepareVDBUploadPacket.IsValidResponse(packet) && NextChunk == 0)
                || (APVDBUploadPacket.IsValidResponse(packet) && packet.DataBuffer.Count > RESPONSE_PACKET_NUMBER_IDX + 1 && packet.GetShortInt(RESPONSE_PACKET_NUMBER_IDX) == SentPacketNumber))
            {
                UpdateProgressDelegate?.DynamicInvoke((double)NextChunk / Chunks.Length);
                if (NextChunk < Chunks.Length)
                {
                    SentPacketNumber = NextChunk == Chunks.Length - 1 ? LAST_PACKET_NUMBER : NextChunk;
                    Send(new APVDBUploadPacket(Chunks[NextChunk++], APBasePacket.AP_FILE_TRANSFER_PACKET_SZ, SentPacketNumber));
                }
                else
                {
                    SentPacketNumber = -1;
                    Send(new APVDBResetController(APBasePacket.AP_RESET_CONTROLLER_SWITCH_APP_ID));
                }
            }
            else if (APVDBResetController.IsValidResponse(packet) && SentPacketNumber == -1)
            {
                UploadFinished(true);
            }
        }

        private void Send(TSIPPacket packet)
        {
            ResponseTimer?.Dispose();
            ResponseTimer = new Timer(_ => MainThread.BeginInvokeOnMainThread(() => UploadFinished(false)), null, RESPONSE_TIMEOUT, Timeout.Infinite);
            ServiceHelper.GetService<ICommunication>().SendTSIPPacket(packet);
        }

        private void UploadFinished(bool isSuccess)
        {
            if (Chunks == null)
                return;
            ResponseTimer?.Dispose();
            Chunks = null;
            ServiceHelper.GetService<ICommunication>().AddTsipHandler(APBasePacket.AP_FILE_RESP_ID, APPacketParser.Instance);
            ServiceHelper.GetService<IFileLogger>().LogAndFlush("---------- VDB upload finished, success: " + isSuccess);
            ProgressDelegate?.DynamicInvoke(ProgressType.DOWNLOAD_PROGRESS, isSuccess ? ProgressState.DONE : ProgressState.FAILURE, null);
            if (!isSuccess)
                ProgressDelegate?.DynamicInvoke(ProgressType.SNACKBAR, ProgressState.FAILURE, ResourceLoader.Instance["vdb_upload_failed"]);
            if (IsSelectVehicle)
                SelectVehicleDelegate?.DynamicInvoke(isSuccess);
        }
    }
}
