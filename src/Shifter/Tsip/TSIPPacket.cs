/*
 * Builds and parses TSIP byte packets held in a growable byte list, DataBuffer. An outgoing packet
 * is assembled by inserting the ID, sub ID, page and command bytes and the payload at fixed
 * positions. UpdateLength then appends a length byte and UpdateChecksum appends a two-byte sum, in
 * that order, so that GetLength and ExtractResponseData find the length three bytes from the end.
 * Received packets are wrapped by the array constructor and read back with the big-endian getters
 * and ValidChecksum. ValidateResponse is a hook that returns false in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Shifter.Tsip
{
    public class TSIPPacket
    {
        public const byte EMPTY = 0;

        /// <summary>
        /// Fixed byte positions inside DataBuffer. Payload data starts at index 4, right after the
        /// ID, sub ID, page and command bytes.
        /// </summary>
        public const int PACKET_ID_IDX = 0x00;
        public const int PACKET_SUB_ID_IDX = 0x01;
        public const int PACKET_PAGE_ID_IDX = 0x02;
        public const int PACKET_CMD_ID_IDX = 0x03;
        public const int PACKET_DATA_IDX = 0x04;
        /// <summary>
        /// Used by SetLength only as an insert position (index 6), not as a size.
        /// </summary>
        public const int PACKET_DATA_LENGTH = 6;

        public const byte FIRMWARE_VERSION_REQ_PACKET_ID = 0x1F;

        public const byte VERSION_RESP_PACKET_ID = 0x45;

        /// <summary>
        /// Many requests share ID 0x8E and their responses share 0x8F. The requests are told apart
        /// only by the sub ID, page, command and sub-command bytes that follow.
        /// </summary>
        public const byte PRODUCT_INFO_REQ_PACKET_ID = 0x8E;
        public const byte PRODUCT_INFO_REQ_SUB_ID = 0xA6;
        public const byte PRODUCT_INFO_REQ_CONFIG_ID = 0x26;
        public const byte PRODUCT_INFO_RESP_PACKET_ID = 0x8F;

        public const byte MANUFACT_INFO_REQ_PACKET_ID = 0x8E;
        public const byte MANUFACT_INFO_REQ_SUB_ID = 0xA6;
        public const byte MANUFACT_INFO_REQ_CONFIG_ID = 0x08;
        public const byte MANUFACT_INFO_RESP_PACKET_ID = 0x8F;

        public const byte RDI_REQ_ID = 0x8E;
        public const byte REQ_SUB_ID = 0x8C;
        public const byte RDI_CONFIG_ID = 0x03;
        public const byte RDI_RESP_ID = 0x8F;
        public const byte RESP_ID_IDX = 0x00;
        public const byte RESP_SUB_ID_IDX = 0x01;
        public const byte RESP_EXTENDED_SUB_ID_IDX = 0x02;

        public const byte LICENSE_REQ_ID = 0x8E;
        public const byte LICENSE_REQ_SUB_ID = 0xA9;
        public const byte LICENSE_REQ_PAGE_ID = 0x0A;
        public const byte LICENSE_REQ_CMD_ID = 0x01;
        public const byte LICENSE_RESP_ID = 0x8F;

        public const byte LICENSE_UPLOAD_REQ_ID = 0x8E;
        public const byte LICENSE_UPLOAD_REQ_SUB_ID = 0x93;
        public const byte LICENSE_UPLOAD_REQ_PAGE_ID = 0x15;
        public const byte LICENSE_UPLOAD_REQ_CMD_ID = 0x02;
        public const byte LICENSE_OPEN_UPLOAD_REQ_SUB_CMD_ID = 0x01;
        public const byte LICENSE_CONTENT_UPLOAD_REQ_SUB_CMD_ID = 0x02;
        public const byte LICENSE_CLOSE_UPLOAD_REQ_SUB_CMD_ID = 0x03;
        public const byte LICENSE_OPEN_UPLOAD_RESP_SUB_CMD_ID = 0x00;
        public const byte LICENSE_CONTENT_UPLOAD_RESP_SUB_CMD_ID = 0x01;
        public const byte LICENSE_CLOSE_UPLOAD_RESP_SUB_CMD_ID = 0x02;

        public const byte LICENSE_INSTALL_REQ_ID = 0x8E;
        public const byte LICENSE_INSTALL_REQ_SUB_ID = 0xA9;
        public const byte LICENSE_INSTALL_REQ_PAGE_ID = 0x01;
        public const byte LICENSE_INSTALL_REQ_CMD_ID = 0x05;

        public const byte LICENSE_FILE_DELETE_REQ_ID = 0x8E;
        public const byte LICENSE_FILE_DELETE_REQ_SUB_ID = 0x93;
        public const byte LICENSE_FILE_DELETE_REQ_PAGE_ID = 0x15;
        public const byte LICENSE_FILE_DELETE_REQ_CMD_ID = 0x03;

        public const byte LICENSE_DOWNLOAD_REQ_ID = 0x8E;
        public const byte LICENSE_DOWNLOAD_REQ_SUB_ID = 0x93;
        public const byte LICENSE_DOWNLOAD_REQ_PAGE_ID = 0x15;
        public const byte LICENSE_DOWNLOAD_REQ_CMD_ID = 0x01;
        public const byte LICENSE_OPEN_DOWNLOAD_REQ_SUB_CMD_ID = 0x01;
        public const byte LICENSE_CONTENT_DOWNLOAD_REQ_SUB_CMD_ID = 0x02;
        public const byte LICENSE_CLOSE_DOWNLOAD_REQ_SUB_CMD_ID = 0x03;
        public const byte LICENSE_OPEN_DOWNLOAD_RESP_SUB_CMD_ID = 0x00;
        public const byte LICENSE_CONTENT_DOWNLOAD_RESP_SUB_CMD_ID = 0x01;
        public const byte LICENSE_CLOSE_DOWNLOAD_RESP_SUB_CMD_ID = 0x02;

        public List<byte> DataBuffer;
        public bool IgnoreReadTimeout;
        public bool DoNotRetry;

        public TSIPPacket()
        {
            DataBuffer = new List<byte>();
        }
        /// <summary>
        /// Copies the bytes into a new list, so later changes to dataArr do not reach the packet.
        /// </summary>
        public TSIPPacket(byte[] dataArr)
        {
            DataBuffer = new List<byte>();
            foreach (var d in dataArr)
            {
                DataBuffer.Add(d);
            }
        }


        /// <summary>
        /// Appends Count - 1, the number of bytes after the ID byte. For ID, sub, page, cmd and 2
        /// data bytes (6 bytes) it appends 5. The cast keeps only the low 8 bits, so more than 256
        /// bytes wraps.
        /// </summary>
        public void UpdateLength()
        {
            DataBuffer.Add((byte)((DataBuffer.Count - 1)));
        }


        /// <summary>
        /// Each setter inserts rather than overwrites, shifting later bytes right. On an empty
        /// buffer, call SetID, SetSubID, SetPageID and SetCmdID in that order; SetSubID first would
        /// throw, because Insert at 1 needs at least one byte present.
        /// </summary>
        public void SetID(byte id)
        {
            DataBuffer.Insert(PACKET_ID_IDX, id);
        }

        public void SetSubID(byte subId)
        {
            DataBuffer.Insert(PACKET_SUB_ID_IDX, subId);
        }

        public void SetPageID(byte pageId)
        {
            DataBuffer.Insert(PACKET_PAGE_ID_IDX, pageId);
        }

        public void SetCmdID(byte cmdId)
        {
            DataBuffer.Insert(PACKET_CMD_ID_IDX, cmdId);
        }

        /// <summary>
        /// Inserts at index 6 and shifts whatever was there.
        /// </summary>
        public void SetLength(byte length)
        {
            DataBuffer.Insert(PACKET_DATA_LENGTH, length);
        }

        public int GetID()
        {
            return (DataBuffer.ElementAt(PACKET_ID_IDX) & 0xff);
        }

        public int GetSubID()
        {
            return (DataBuffer.ElementAt(PACKET_SUB_ID_IDX) & 0xff);
        }

        public int GetPageID()
        {
            return (DataBuffer.ElementAt(PACKET_PAGE_ID_IDX) & 0xff);
        }

        public int GetCmdID()
        {
            return (DataBuffer.ElementAt(PACKET_CMD_ID_IDX) & 0xff);
        }

        /// <summary>
        /// ID in the high byte, sub ID in the low byte. For example, 0x8F then 0xA6 gives 0x8FA6.
        /// </summary>
        public int GetExtendedID()
        {
            return ((DataBuffer.ElementAt(PACKET_ID_IDX) & 0xff) << 8) | (DataBuffer.ElementAt(PACKET_SUB_ID_IDX) & 0xff);
        }

        /// <summary>
        /// Reads the byte just before the two trailing checksum bytes, which is where UpdateLength
        /// followed by UpdateChecksum places it. Buffers shorter than 3 bytes give 0.
        /// </summary>
        public int GetLength()
        {
            if (DataBuffer.Count < 3)
                return 0;
            else
                return DataBuffer.ElementAt(DataBuffer.Count - 3) & 0xff;
        }


        /// <summary>
        /// The length byte counts sub ID, page and command plus the payload, so 3 is subtracted.
        /// With a length of 5 it copies 2 bytes from index 4. A negative length, or a buffer too
        /// short for the copy, yields an empty array instead of throwing.
        /// </summary>
        public byte[] ExtractResponseData()
        {
            int length = GetLength() - 3;
            byte[] arr = DataBuffer.ToArray();
            if (length < 0 || arr.Count() < (PACKET_DATA_IDX + length))
            {
                return new byte[0];
            }
            byte[] data = new byte[length];
            Array.ConstrainedCopy(arr, PACKET_DATA_IDX, data, 0, length);
            return data;
        }

        /// <summary>
        /// Must follow UpdateLength so the length byte is included in the sum. The sum is appended
        /// high byte first.
        /// </summary>
        public void UpdateChecksum()
        {
            int checksum = CalculateChecksum();
            DataBuffer.Add((byte)((checksum >> 8) & 0xff));
            DataBuffer.Add((byte)(checksum & 0xff));
        }

        public bool ValidChecksum()
        {
            int cksum = GetChecksum();
            // The stored checksum bytes at the end are taken back out of the sum.
            int calculatedCksum = (CalculateChecksum() - GetByte(DataBuffer.Count - 2) - GetByte(DataBuffer.Count - 1)) & 0xffff;
            // Both sides are 16-bit, so the subtraction wraps correctly. Sum 0x1234 with stored
            // 0x12 0x34 calculates 0x127A, minus 0x12 and 0x34 gives 0x1234.
            return cksum == calculatedCksum;
        }
        /// <summary>
        /// Big-endian value of the last two bytes; throws if fewer than two bytes exist.
        /// </summary>
        public int GetChecksum()
        {
            return ((DataBuffer.ElementAt(DataBuffer.Count - 2) & 0xff) << 8) | (DataBuffer.ElementAt(DataBuffer.Count - 1) & 0xff);
        }
        public int CalculateChecksum()
        {
            int checkSum = 0;
            // Starts at index 1, so the ID byte is left out of the sum. On a received packet the
            // loop also covers the two checksum bytes at the end, which ValidChecksum takes back
            // out.
            for (int count = 1; count < DataBuffer.Count; count++)
            {
                checkSum = checkSum + (DataBuffer.ElementAt(count) & 0xff);
            }
            return (checkSum & 0xffff);
        }
        /// <summary>
        /// Inserts at offset, so existing bytes from offset on move right by one.
        /// </summary>
        public void PutData(int offset, byte data)
        {
            DataBuffer.Insert(offset, data);
        }


        /// <summary>
        /// Bytes keep their order because offset advances after each insert.
        /// </summary>
        public void PutData(int offset, byte[] dataArr)
        {
            foreach (var d in dataArr)
            {
                DataBuffer.Insert(offset++, d);
            }
        }

        /// <summary>
        /// Only the low 32 bits are kept, then written as four inserted big-endian bytes.
        /// </summary>
        public void PutUInt32(int idx, long data)
        {
            var val = (int)(data & 0xffffffffL);
            SetInt(idx, val);
        }

        /// <returns> 32-bit unsigned long stored within a 64-bit signed long.
        ///         </returns>
        public long GetUInt32(int offset)
        {
            // Masking undoes the sign of GetInt. For example, FF FF FF FE reads as -2 and returns
            // 4294967294.
            return (long)GetInt(offset) & 0xffffffffL;
        }

        /// <summary>
        /// Each char is cast to a byte, keeping its low 8 bits. Characters above 0xFF lose their
        /// high bits, so this round-trips with ExtractString only for ASCII text.
        /// </summary>
        public void PutString(int offset, string data)
        {
            foreach (var d in data.ToCharArray())
            {
                DataBuffer.Insert(offset++, (byte)d);
            }
        }

        /// <summary>
        /// Decodes the bytes from fromIdx up to but not including toIdx as UTF-8. When src is null
        /// it reads from a copy of DataBuffer.
        /// </summary>
        public string ExtractString(int fromIdx, int toIdx, byte[]? src = null)
        {
            if (src == null) src = DataBuffer.ToArray();
            byte[] buffer = new byte[toIdx - fromIdx];
            Array.ConstrainedCopy(src, fromIdx, buffer, 0, buffer.Length);
            return new string(Encoding.UTF8.GetChars(buffer));
        }

        public int GetByte(int offset)
        {
            return DataBuffer.ElementAt(offset) & 0xff;
        }

        /// <summary>
        /// Big-endian; a high first byte gives a negative int.
        /// </summary>
        public int GetInt(int offset)
        {
            int int_val = 0;
            int_val = ((DataBuffer.ElementAt(offset++) & 0xff) << 24);
            int_val = int_val | ((DataBuffer.ElementAt(offset++) & 0xff) << 16);
            int_val = int_val | ((DataBuffer.ElementAt(offset++) & 0xff) << 8);
            int_val = int_val | (DataBuffer.ElementAt(offset++) & 0xff);
            return int_val;
        }

        public long GetLong(int offset)
        {
            long long_val = 0L;
            long_val = ((long)(DataBuffer.ElementAt(offset++) & 0xff)) << 56;
            long_val = long_val | (((long)(DataBuffer.ElementAt(offset++) & 0xff)) << 48);
            long_val = long_val | (((long)(DataBuffer.ElementAt(offset++) & 0xff)) << 40);
            long_val = long_val | (((long)(DataBuffer.ElementAt(offset++) & 0xff)) << 32);
            long_val = long_val | (((long)(DataBuffer.ElementAt(offset++) & 0xff)) << 24);
            long_val = long_val | (((long)(DataBuffer.ElementAt(offset++) & 0xff)) << 16);
            long_val = long_val | (((long)(DataBuffer.ElementAt(offset++) & 0xff)) << 8);
            long_val = long_val | (DataBuffer.ElementAt(offset++) & 0xff);
            return long_val;
        }


        /// <summary>
        /// Inserts two bytes big-endian; only the low 16 bits of val are written.
        /// </summary>
        public void SetShort(int offset, int val)
        {
            DataBuffer.Insert(offset++, (byte)((val >> 8) & 0xff));
            DataBuffer.Insert(offset++, (byte)(val & 0xff));
        }

        public void SetInt(int offset, int val)
        {
            DataBuffer.Insert(offset++, (byte)((val >> 24) & 0xff));
            DataBuffer.Insert(offset++, (byte)((val >> 16) & 0xff));
            DataBuffer.Insert(offset++, (byte)((val >> 8) & 0xff));
            DataBuffer.Insert(offset++, (byte)(val & 0xff));
        }

        /// <summary>
        /// Unsigned 16-bit read in the range 0 to 65535. FF FE gives 65534, whereas GetShort gives
        /// -2.
        /// </summary>
        public int GetShortInt(int offset)
        {
            int int_val = 0;
            int_val = ((DataBuffer.ElementAt(offset++) & 0xff) << 8);
            int_val = int_val | (DataBuffer.ElementAt(offset++) & 0xff);
            return int_val;
        }

        public short GetShort(int offset)
        {
            short short_val = 0x0000;
            short_val = (short)((DataBuffer.ElementAt(offset++) & 0xff) << 8);
            short_val = (short)(short_val | (DataBuffer.ElementAt(offset++) & 0xff));
            return short_val;
        }
        /// <summary>
        /// Base packets accept no response; overrides decide what matches.
        /// </summary>
        public virtual bool ValidateResponse(TSIPPacket responsePacket)
        {
            return false;
        }
    }
}
