/*
 * Runs a Bluetooth RFCOMM link to one remote device over two sockets, an AgRemote channel and an
 * AP channel, driven by a caller that invokes Execute with either a Writing or a Reading state.
 * Callers queue TSIP packets with SendPacket and raw byte buffers with SendRawData. Writing passes
 * send the head packet, resend it after RETRY_TIMEOUT, and drop it once it is answered, marked
 * DoNotRetry or out of retries; they then write one raw buffer and decode buffered input. Reading
 * passes copy incoming bytes into a ring of slots that later Writing passes drain. The expected
 * order is CreateSockets, ConnectSockets, Init, then Execute, with CloseSockets at the end.
 */
using Android.Bluetooth;
using ShifterApp.Platforms.Utils;
using Java.Lang;
using Java.Util;
using ShifterApp.Platforms.Android.BluetoothWrapper.states;
using Shifter.Tsip;
using System;
using System.Collections.Generic;
using System.Linq;

using Activity = Android.App.Activity;
using System.IO;
using Android.Content;
using Android.Util;
using Microsoft.Maui.Controls;

namespace ShifterApp.Platforms.Android.BluetoothWrapper.strategies
{
    public class BluetoothChanelStrategy : IBluetoothChanelStrategy
    {
        /// <summary>
        /// Supplies the device model for the MAC address and the connection manager whose handler
        /// and TSIP codec are used for sending, decoding and timeout messages.
        /// </summary>
        BluetoothStateContext bluetoothStateContext;

        /// <summary>
        /// The AgRemote socket and streams carry every non-AP packet and all raw data.
        /// </summary>
        BluetoothSocket AgRemoteSocket { get; set; }
        Stream AgRemoteOutputStream { get; set; }
        Stream AgRemoteInputStream { get; set; }

        /// <summary>
        /// The AP socket and streams are used only while the current packet is an APBasePacket.
        /// </summary>
        BluetoothSocket ApSocket { get; set; }
        Stream ApOutputStream { get; set; }
        Stream ApInputStream { get; set; }
        /// <summary>
        /// The two service UUIDs differ, so each socket connects to a separate service record on
        /// the same device.
        /// </summary>
        private UUID AgRemoteUUID { get; } = UUID.FromString("00001101-0000-45f1-8261-348c316a014a");

        private UUID ApUUID { get; } = UUID.FromString("00001101-0001-45f1-8261-348c316a014a");

        /// <summary>
        /// Guards PacketsList, BytesList and the clearing of packetToSend, because callers may add
        /// to the queues while Execute consumes them.
        /// </summary>
        private readonly object syncObject = new object();
        private const int READ_BLOCKS_COUNT = 100;
        /// <summary>
        /// Milliseconds a sent packet may wait for a valid response before it is resent.
        /// </summary>
        private const int RETRY_TIMEOUT = 500;
        private List<TSIPPacket> PacketsList;

        /// <summary>
        /// Ring of READ_BLOCKS_COUNT slots; each holds a copy of one read, and the matching
        /// inputBufferReadSizes entry holds its length.
        /// </summary>
        private byte[][] inputBuffer = new byte[READ_BLOCKS_COUNT][];
        private int[] inputBufferReadSizes;

        /// <summary>
        /// Next slot the Reading state fills; it wraps to 0 after slot 99.
        /// </summary>
        private uint inputBufferIndex = 0;

        /// <summary>
        /// Next slot the Writing state decodes; it chases inputBufferIndex around the ring.
        /// </summary>
        private uint outputBufferIndex = 0;

        private List<byte[]> BytesList;

        /// <summary>
        /// The packet awaiting a response, or null when none is in flight; it is always the head of
        /// PacketsList while set.
        /// </summary>
        public TSIPPacket packetToSend = null;
        /// <summary>
        /// Written asynchronously on the main thread by ProcessBufferData and read by Execute on
        /// the caller's thread.
        /// </summary>
        public TSIPPacket responseReceived = null;
        private int RetryCount;

        /// <summary>
        /// Copied from the last packet sent; when true, no read-timeout message is posted for it.
        /// </summary>
        private bool IgnoreReadTimeout;

        /// <summary>
        /// Resends allowed after the first send: one send plus five retries, after which the packet
        /// is dropped.
        /// </summary>
        private int MaxRetryCount = 5;

        private long sendTime = 0;

        public BluetoothChanelStrategy(BluetoothStateContext btStateContext)
        {
            this.bluetoothStateContext = btStateContext;
        }

        public bool CreateSockets()
        {
            var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            // The MAC address comes from the context's device model; false is returned when no
            // device is found.
            BluetoothDevice remoteDevice = bluetoothAdapter.GetRemoteDevice(bluetoothStateContext.DeviceModel?.GetMacAddress());

            if (remoteDevice == null)
                return false;
            try
            {
                // Both sockets must be created; a failure on either logs the stack trace and
                // returns false.
                AgRemoteSocket = remoteDevice.CreateRfcommSocketToServiceRecord(AgRemoteUUID);
                ApSocket = remoteDevice.CreateRfcommSocketToServiceRecord(ApUUID);
            }
            catch (Java.IO.IOException e)
            {
                FileLoggerImp.Instance.LogAndFlush("create() failed " + e.StackTrace);
                return false;
            }

            return true;
        }

        public bool ConnectSockets()
        {
            // Requires a successful CreateSockets first. AgRemote connects before AP, and a
            // failure on either returns false.
            if ((AgRemoteSocket == null) || (ApSocket == null))
                return false;

            try
            {
                AgRemoteSocket.Connect();
                ApSocket.Connect();
            }
            catch (Java.IO.IOException e)
            {
                FileLoggerImp.Instance.LogAndFlush("unable to Connect socket " + e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Must run before SendPacket, SendRawData or Execute, because it creates the lists and
        /// size array they use; it also clears every piece of per-connection state so a new session
        /// starts with an empty queue.
        /// </summary>
        public void Init()
        {
            PacketsList = new List<TSIPPacket>();
            inputBufferReadSizes = new int[READ_BLOCKS_COUNT];
            inputBufferIndex = 0;
            outputBufferIndex = 0;
            BytesList = new List<byte[]>();
            RetryCount = 0;
            IgnoreReadTimeout = false;
            sendTime = 0;
            packetToSend = null;
            responseReceived = null;

            try
            {
                // The null-conditional access leaves a stream null when its socket was never
                // created.
                AgRemoteInputStream = AgRemoteSocket?.InputStream;
                AgRemoteOutputStream = AgRemoteSocket?.OutputStream;

                ApInputStream = ApSocket?.InputStream;
                ApOutputStream = ApSocket?.OutputStream;
            }
            catch (Java.IO.IOException)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false when the link should be treated as lost: an I/O or Java exception on
        /// either path, or a packet that exhausted its retries without IgnoreReadTimeout.
        /// </summary>
        public bool Execute(BaseBluetoothState bluetoothState)
        {
            bool result = true;
            if (bluetoothState.state == State.Writing)
            {
                try
                {
                    // The response as this pass checks it; a response that the main thread decodes
                    // later is kept for the next pass.
                    TSIPPacket checkedResponse = responseReceived;
                    if (PacketsList.Count > 0)
                    {
                        // A DoNotRetry packet is dropped on the next pass whether or not it was
                        // answered, so it is sent only once.
                        if (packetToSend != null && packetToSend.DoNotRetry)
                        {
                            RemoveCurrentPacketFromList();
                        }

                        // A packet is removed only when ValidateResponse accepts the decoded
                        // response; an unrelated response leaves it in flight.
                        if (packetToSend != null && checkedResponse != null && packetToSend.ValidateResponse(checkedResponse))
                        {
                            RemoveCurrentPacketFromList();
                            responseReceived = null;
                        }

                        //Send the Next packet.
                        var currentTimeMillisecond = JavaSystem.CurrentTimeMillis();
                        // Example: a packet sent at 1000 ms is left alone on a pass at 1400 ms and
                        // resent on a pass at 1501 ms.
                        if (packetToSend == null || currentTimeMillisecond - sendTime > RETRY_TIMEOUT)
                        {
                            // Initial Send.
                            if (packetToSend == null)
                            {
                                WriteTSIPPacket();
                            }

                            // Retry case.
                            else
                            {

                                result = RetryPacket();
                            }
                        }

                    }
                    // Raw data goes out one buffer per Writing pass, always on the AgRemote
                    // stream, independent of the packet queue. The head is read under the lock, so
                    // a buffer that SendRawData is still adding is complete.
                    if (BytesList.Count > 0)
                    {
                        byte[] data;
                        lock (syncObject)
                        {
                            data = BytesList[0];
                        }
                        AgRemoteOutputStream?.Write(data, 0, data.Length);
                        lock (syncObject)
                        {
                            BytesList.Remove(data);
                        }
                    }


                    // Parse the entire responses and clear the buffer.
                    while (outputBufferIndex < inputBufferIndex || System.Math.Abs(outputBufferIndex - inputBufferIndex) > (READ_BLOCKS_COUNT / 2))
                    {
                        // The checked response is cleared before each slot, so the break below only
                        // fires for a response decoded since the check.
                        System.Threading.Interlocked.CompareExchange(ref responseReceived, null, checkedResponse);
                        ProcessBufferData(inputBuffer[outputBufferIndex], inputBufferReadSizes[outputBufferIndex]);
                        outputBufferIndex = (outputBufferIndex + 1) % READ_BLOCKS_COUNT;
                        // Stops after a decode produces a response, so the next pass can validate
                        // it before more input is decoded.
                        if (responseReceived != null)
                            break;
                    }
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("disconnected " + e.Message);
                    result = false;
                }
                catch (Java.Lang.Exception e)
                {
                    FileLoggerImp.Instance.LogAndFlush("disconnected " + e.Message);
                    result = false;
                }
            }
            else if (bluetoothState.state == State.Reading)
            {
                try
                {
                    var inStream = AgRemoteInputStream;
                    // Reads from the AP stream only while an AP packet awaits its reply; otherwise
                    // from the AgRemote stream.
                    if (IsAPInputStream())
                    {
                        inStream = ApInputStream;
                    }

                    int readInBytes = 0;
                    // ReadData returns the buffer and reports the byte count through readInBytes;
                    // empty or failed reads store nothing.
                    byte[] readBuffer = bluetoothState.ReadData(inStream, ref readInBytes);
                    if (readBuffer != null && readInBytes > 0)
                    {
                        GetInputBufferRead(readBuffer, readInBytes);
                    }
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("disconnected " + e.Message);
                    result = false;
                }
                catch (Java.Lang.Exception e)
                {
                    FileLoggerImp.Instance.LogAndFlush("disconnected " + e.Message);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Selects the channel for reading: true only while the in-flight packet is an
        /// APBasePacket.
        /// </summary>
        public bool IsAPInputStream()
        {
            return packetToSend != null && packetToSend is APBasePacket;
        }

        private void ProcessBufferData(byte[] buffer, int len)
        {
            BTConnectionManager ConnectionMgr = bluetoothStateContext.BTConnectionManager;
            // Posts MESSAGE_READ to the manager's handler for every slot, including ones too short
            // to decode.
            global::Android.OS.Message msg = ConnectionMgr?.GetHandler().ObtainMessage(BTConnectionManager.MESSAGE_READ);
            ConnectionMgr?.GetHandler().SendMessage(msg);
            // Buffers of two bytes or fewer are not decoded. The lambda captures the slot's array,
            // so a later overwrite of the slot does not change it.
            if (buffer.Length > 2)
            {
                Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
                {

                    // Runs later on the main thread; Execute sees the result on a following pass
                    // or at its break check.
                    responseReceived = ConnectionMgr.GetTSIPCodec().Decode(buffer, 0, len);

                });
            }
        }

        /// <summary>
        /// Clears packetToSend under the lock so the next pass sends the new queue head; resetting
        /// RetryCount gives that packet its full retry allowance.
        /// </summary>
        private void RemoveCurrentPacketFromList()
        {
            lock (syncObject)
            {
                if (PacketsList.Contains(packetToSend))
                {
                    PacketsList.Remove(packetToSend);
                }

                packetToSend = null;
            }
            RetryCount = 0;
        }

        private bool RetryPacket()
        {
            bool result = true;
            if (RetryCount < MaxRetryCount)
            {
                RetryCount++;
                WriteTSIPPacket();
                // WriteTSIPPacket resends the queue head, which is the same packet as
                // packetToSend.
                FileLoggerImp.Instance.LogAndFlush("------ Retrying " + packetToSend.GetType()?.ToString() + " " + packetToSend.GetID().ToString());
            }
            else
            {
                // Out of retries: the packet is dropped either way, but only a packet without
                // IgnoreReadTimeout makes Execute report failure.
                if (!packetToSend.IgnoreReadTimeout)
                {
                    FileLoggerImp.Instance.LogAndFlush("------ No Response for Packet " + packetToSend.GetType()?.ToString() + " " + packetToSend.GetID().ToString());
                    result = false;
                }
                else
                {
                    FileLoggerImp.Instance.LogAndFlush("------ Ignoring " + packetToSend.GetType()?.ToString() + " " + packetToSend.GetID().ToString());
                }
                RemoveCurrentPacketFromList();
            }
            return result;
        }

        /// <summary>
        /// Sends the queue head and, unless that packet ignores read timeouts, posts
        /// MESSAGE_READ_TIMEOUT to the connection manager's handler.
        /// </summary>
        private void WriteTSIPPacket()
        {
            if (PacketsList.Count != 0)
            {
                if (SendTSIPPacket())
                {
                    /*
                     * When we wait for a response, and timeout is not required, we don't set 
                     * any time out after we sent the packet.
                     */
                    if (!IgnoreReadTimeout)
                    {
                        var connectionManager = bluetoothStateContext.BTConnectionManager;
                        global::Android.OS.Message msg = connectionManager.GetHandler().ObtainMessage(BTConnectionManager.MESSAGE_READ_TIMEOUT);
                        connectionManager.GetHandler().SendMessage(msg);
                    }
                }
            }
        }

        private bool SendTSIPPacket()
        {
            // A null head is not sent and is not removed, so it stays at the front of the queue.
            if (PacketsList.Count == 0 || PacketsList.ElementAt(0) == null)
            {
                return false;
            }

            packetToSend = PacketsList.ElementAt(0);

            // The time is recorded before the write, so RETRY_TIMEOUT is measured from the start
            // of the send.
            sendTime = JavaSystem.CurrentTimeMillis();

            try
            {
                var outStream = AgRemoteOutputStream;

                // The channel is chosen by packet type: APBasePacket uses the AP stream, all
                // others the AgRemote stream.
                if (packetToSend is APBasePacket)
                {
                    outStream = ApOutputStream;
                }

                bluetoothStateContext.BTConnectionManager?.GetTSIPCodec().EncodeAndSendReqPacket(packetToSend, outStream);
                IgnoreReadTimeout = packetToSend.IgnoreReadTimeout;
            }
            catch (Java.IO.IOException e)
            {
                FileLoggerImp.Instance.LogAndFlush("Exception during write" + e.StackTrace);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only enqueues; the packet is sent on a later Writing pass, after every packet ahead of
        /// it has been answered or dropped.
        /// </summary>
        public void SendPacket(TSIPPacket packet)
        {
            lock (syncObject)
            {
                PacketsList.Add(packet);
            }

        }

        /// <summary>
        /// Called from the Reading state only; stores a copy of the bytes read in the next ring
        /// slot, because the state reuses its buffer for the next read. With 100 slots, a reader
        /// that falls 100 blocks behind has unread slots overwritten.
        /// </summary>
        public void GetInputBufferRead(byte[] buffer, int length)
        {
            inputBuffer[inputBufferIndex] = buffer.Take(length).ToArray();
            inputBufferReadSizes[inputBufferIndex] = length;
            inputBufferIndex = (inputBufferIndex + 1) % READ_BLOCKS_COUNT;
        }

        /// <summary>
        /// Queued buffers are written whole on the AgRemote stream, one per Writing pass, in the
        /// order they were added.
        /// </summary>
        public void SendRawData(byte[] packet)
        {
            lock (syncObject)
            {
                BytesList.Add(packet);
            }
        }

        /// <summary>
        /// Closes the AgRemote channel, then the AP channel.
        /// </summary>
        public void CloseSockets()
        {

            CloseSocket(AgRemoteSocket, AgRemoteOutputStream, AgRemoteInputStream);
            CloseSocket(ApSocket, ApOutputStream, ApInputStream);
        }



        /// <summary>
        /// Closes the input stream, then the output stream, then the socket, each in its own try,
        /// so an exception on one step is logged and the remaining steps still run.
        /// </summary>
        private void CloseSocket(BluetoothSocket socket, Stream outputStream, Stream inputStream)
        {
            if (socket != null)
            {
                try
                {
                    if (inputStream != null)
                        inputStream.Close();
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("there was an Error closing socket " + e.Message);
                }

                try
                {
                    if (outputStream != null)
                        outputStream.Close();
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("there was an Error closing socket " + e.Message);
                }

                try
                {
                    socket?.Close();
                }
                catch (Java.IO.IOException e)
                {
                    FileLoggerImp.Instance.LogAndFlush("there was an Error closing socket " + e.Message);
                }
                finally
                {
                    socket = null;
                }
            }
        }
    }
}
