/*
 * Builds a fixed 120-byte big-endian control frame from a serial number, a port and a spy flag.
 * The frame holds a four-character header, the length, up to 32 serial-number characters, the
 * port, the spy word, zeroed reserved bytes, a checksum and a four-character footer. The offset
 * constants give where each field lands in the buffer that Encode fills.
 */
using Java.Nio;
using Java.Util;
using System;

/**
  * Encapsulates control packet.
 */

namespace ShifterApp.Platforms.Android.UART
{

    class ControlPacket
    {

        public const int POS_HEADER = 0;
        public const int POS_VERSION = 4;
        public const int POS_SERIALNUMBER = 8;
        public const int POS_PORT = 40;
        public const int POS_FLAGS = 44;
        public const int POS_RES = 48; // thru POS_CS-1
        public const int POS_CS = 112;
        public const int POS_FOOTER = 116;
        public const int LENGTH = 120;
        public const int VERSION = 120;

        private string _SerialNumber;
        private int _Port;
        private bool _Spy;

        /// <summary>
        /// The default instance uses an empty serial number and port -1, so Encode writes no serial
        /// bytes and a port word of -1.
        /// </summary>
        public ControlPacket() : this("", -1, false)        
        {
        }
       
        public ControlPacket(string sn, int port, bool spy)
        {
            _SerialNumber = sn;
            _Port = port;
            _Spy = spy;
        }
        private string GetSerialNumber()
        {
            return _SerialNumber;
        }

        private int GetPort()
        {
            return _Port;
        }

        private bool IsSpy()
        {
            return _Spy;
        }

        private byte[] Encode()
        {
            byte[] encoded = new byte[LENGTH];
            // Zero-filling makes every byte the code never writes (the serial padding and the
            // reserved range) read as zero.
            Arrays.Fill(encoded, 0);
            ByteBuffer buffer = ByteBuffer.Wrap(encoded);
            buffer.Order(ByteOrder.BigEndian);
            buffer.Put((sbyte)'M');
            buffer.Put((sbyte)'O');
            buffer.Put((sbyte)'D');
            buffer.Put((sbyte)'A');
            buffer.PutInt(LENGTH);
            {
                // The serial number takes offsets 8 to 39. Longer strings are cut to 32
                // characters, and each char keeps only its low byte through the sbyte cast.
                int maxSnLength = Math.Min(_SerialNumber.Length, 32);
                for (int i = 0; i < maxSnLength; ++i)
                {
                    buffer.Put((sbyte)_SerialNumber.ToCharArray()[i]);
                }

            }
            // Jumping to POS_PORT skips any unused serial bytes. After the port int the position
            // is 44, so the spy word lands exactly at POS_FLAGS.
            buffer.Position(POS_PORT);
            buffer.PutInt(_Port);
            buffer.PutInt(_Spy ? 1 : 0);
            // Bytes 48 through 111 stay zero from the fill.
            buffer.Position(POS_CS);
            {
                int sum = 0;
                // The checksum covers everything after the header up to the checksum field and
                // adds bytes as signed values. For example, a 0xFF byte adds -1.
                for (int i = 4; i < POS_CS; ++i)
                {
                    sum += (sbyte)encoded[i];
                }
                buffer.PutInt(sum);
            }
            buffer.Put((sbyte)'R');
            buffer.Put((sbyte)'U');
            buffer.Put((sbyte)'L');
            buffer.Put((sbyte)'Z');
            return encoded;
        }

    }
}
