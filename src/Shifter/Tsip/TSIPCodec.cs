/*
 * Frames TSIP packets for sending and rebuilds them from received bytes, then hands each rebuilt
 * packet to registered handlers. Encode wraps a packet between DLE and DLE ETX, doubling each DLE
 * in the data. Decode keeps its partial frame in InputPacket, CurPacketLength and DataDLE between
 * calls, so a frame can arrive split across reads. Each complete frame goes to PacketReceived,
 * which calls every handler whose key matches the packet's first one to three bytes. The handler
 * map is guarded by lockObj, while the decode state has no lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shifter.DependencyInterface;
using ShifterApp.Helpers;

namespace Shifter.Tsip
{
    public class TSIPCodec
    {
        /// <summary>
        /// InputPacket and OutputPacket start at twice this size, 512 bytes.
        /// </summary>
        private static int MAX_LENGTH = 256;
        private static byte DLE = 0x10;
        private static byte ETX = 0x03;

        /// <summary>
        /// Guards only TSIPPacketReceivers.
        /// </summary>
        private Object lockObj = new object();

        private byte[] InputBuffer;
        private byte[] InputPacket;
        private byte[] OutputPacket;

        private int CurPacketLength;
        /// <summary>
        /// True when the previous byte inside a frame was a DLE that has not yet been resolved as a
        /// stuffed DLE, an end marker or a stray.
        /// </summary>
        private Boolean DataDLE;

        /// <summary>
        /// Keys are one to three header bytes packed big-endian into an int. For example, 0xBF4014
        /// matches packets that begin BF 40 14.
        /// </summary>
        private Dictionary<int, ITSIPHandler> TSIPPacketReceivers;

        public TSIPCodec()
        {
            InputPacket = new byte[MAX_LENGTH * 2]; 
            OutputPacket = new byte[MAX_LENGTH * 2];
            InputBuffer = new byte[1024];
            TSIPPacketReceivers = new Dictionary<int, ITSIPHandler>(); 
        }

        /// <summary>
        /// Registering an id that is already present replaces its handler, so each key has at most
        /// one handler.
        /// </summary>
        public void AddHandler(int id, ITSIPHandler handler)
        {
            lock (lockObj)
            {
                if(TSIPPacketReceivers.ContainsKey(id))
                {
                    TSIPPacketReceivers.Remove(id);
                }
                TSIPPacketReceivers.Add(id, handler);
            }
        }

        public void RemoveHandler(int id)
        {
            lock (lockObj)
            {
                if (TSIPPacketReceivers.ContainsKey(id))
                {
                    TSIPPacketReceivers.Remove(id);
                }
            }
        }

        public void RemoveAllHandlers()
        {
            lock (lockObj)
            {
                TSIPPacketReceivers.Clear();
            } 
        }

        /// <summary>
        /// A null packet or stream makes this return without writing anything.
        /// </summary>
        public void EncodeAndSendReqPacket(TSIPPacket packet, Stream output)
        {
            if(packet == null || output == null )
            {
                return;
            }

            byte[] encodedBytes = Encode(packet);
            output.Write(encodedBytes, 0, encodedBytes.Length);
        }

        public byte[] Encode(TSIPPacket packet)
        {
            int j = 0;
            // Each DLE in the data needs one extra byte for its doubled copy, so the array is
            // sized from the data length plus the DLE count.
            OutputPacket = new byte[packet.DataBuffer.Count + 5 + packet.DataBuffer.Count(value => value == DLE)]; 

            OutputPacket[j++] = DLE;
            for (int i = 0; i < packet.DataBuffer.Count; i++)
            {
                // A data DLE is doubled so the receiver will not read it as the start of DLE ETX.
                if (packet.DataBuffer.ElementAt(i) == DLE)
                {
                    OutputPacket[j++] = DLE;
                    OutputPacket[j++] = DLE;
                }
                else
                {
                    OutputPacket[j++] = packet.DataBuffer.ElementAt(i);
                }
            }

            OutputPacket[j++] = DLE;
            OutputPacket[j++] = ETX;

            return OutputPacket;
        }

        /// <summary>
        /// Feeds length bytes from offset into the frame state machine. It returns the last packet
        /// completed within this call, or null if none completed; a frame left open carries over to
        /// the next call. Example: 10 BE 40 14 00 10 03 yields a packet of BE 40 14 00, and a 10 10
        /// pair inside a frame yields one 0x10.
        /// </summary>
        public TSIPPacket Decode(byte[] data, int offset, int length)
        {
            TSIPPacket decodedPacket = null;

            try
            {
                for (int i = 0; i < length; i++)
                {
                    byte _byte = data[i + offset];
                    // With CurPacketLength at 0, bytes are skipped until a DLE opens a frame. Slot
                    // 0 stands for that DLE and data is stored from slot 1.
                    if (CurPacketLength == 0)
                    {
                        if (_byte == DLE)
                        {
                            DataDLE = false;
                            CurPacketLength++;
                        }
                    }
                    else
                    {
                        if (_byte == DLE)
                        {
                            // A second DLE right after one restores a single data DLE.
                            if (DataDLE)
                            {
                                DataDLE = false;
                                InputPacket[CurPacketLength++] = DLE;
                            }
                            else
                            {
                                DataDLE = true;
                            }
                        }
                        else if (_byte == ETX)
                        {
                            // DLE followed by ETX ends the frame; an ETX without a preceding DLE
                            // is ordinary data.
                            if (DataDLE)
                            {
                                // A frame needs at least 4 data bytes (slots 1 to 4) to be
                                // dispatched; shorter frames are dropped, but the state is still
                                // reset.
                                if (CurPacketLength >= 5)
                                {
                                    byte[] packetData = new byte[CurPacketLength - 1];
                                    // Slot 0 is skipped, so the packet holds only the unstuffed
                                    // data.
                                    Array.ConstrainedCopy(InputPacket, 1, packetData, 0, (CurPacketLength - 1));
                                    decodedPacket = new TSIPPacket(packetData);
                                    PacketReceived(decodedPacket);
                                }
                                DataDLE = false;
                                CurPacketLength = 0;
                            }
                            else
                            {
                                InputPacket[CurPacketLength++] = ETX;
                            }
                        }
                        else
                        {
                            // A lone DLE before another byte is taken as the start of a new frame.
                            // The frame is restarted with this byte in slot 1.
                            if (DataDLE == true)
                            {
                                ServiceHelper.GetService<IFileLogger>().LogAndFlush("Single DLE, no ETX, Bad TSIP packet");
                                CurPacketLength = 1;
                                InputPacket[CurPacketLength++] = _byte;
                                DataDLE = false;
                            }
                            else
                            {
                                InputPacket[CurPacketLength++] = _byte;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including writing past the 512-byte InputPacket, is logged, and
                // the loop stops for the rest of this chunk.
                ServiceHelper.GetService<IFileLogger>().LogAndFlush("Exception : " + e);
            }
            return decodedPacket;
        }


        public interface ITSIPHandler
        {
            void ProcessReceivedPacket(TSIPPacket packet);
        }

        /// <summary>
        /// Copies the handlers under the lock and calls them outside it, so a handler can add or
        /// remove handlers without changing the dictionary mid-loop. Decode passes only packets of
        /// at least 4 bytes, so reading up to 3 leading bytes stays in range.
        /// </summary>
        private void PacketReceived(TSIPPacket packet)
        {
            Dictionary<int, ITSIPHandler> handlers = new Dictionary<int, ITSIPHandler>();
            lock (lockObj)
            {
                foreach (KeyValuePair<int, ITSIPHandler> entry in TSIPPacketReceivers)
                {
                    handlers.Add(entry.Key, entry.Value);
                }
            }

            foreach (KeyValuePair<int, ITSIPHandler> entry in handlers)
            {
                int key = entry.Key;
                // The key's width is taken from its highest non-zero byte: 0xBF4014 compares 3
                // bytes, 0x4014 compares 2, and 0x8F compares 1.
                int idLen = 1;
                if ((key & 0x00FF0000) != 0)
                {
                    idLen = 3;
                }
                else if ((key & 0x0000FF00) != 0)
                {
                    idLen = 2;
                }

                Boolean matched = true;
                for (int i = 0; i < idLen; i++)
                {
                    // Key bytes are compared most significant first. For 0xBF4014 with idLen 3,
                    // byte 0 must be BF, byte 1 must be 40 and byte 2 must be 14.
                    int value = (key >> ((idLen - 1 - i) * 8)) & 0xff;
                    if ((packet.DataBuffer.ElementAt(i) & 0xFF) != value)
                    {
                        matched = false;
                        break;
                    }
                }

                // Every matching handler is called, so a packet can reach several handlers whose
                // keys differ in width.
                if (matched)
                {
                    entry.Value.ProcessReceivedPacket(packet);
                }
            }
        }
    }
}
