using Shifter.Tsip;

namespace Shifter.Tsip
{
		
	/// <summary>
	/// One chunk of a VDB upload: header, packet number, data, then a fixed size marker near the
	/// end.
	/// </summary>
	public class APVDBUploadPacket : APBasePacket
	{
        public const int FILE_SIZE_IDX = 7;

		/// <summary>
		/// uploadsize is not used; the data length alone determines how many bytes are written.
		/// </summary>
		public APVDBUploadPacket(byte[] data, int uploadsize, long packetnumber) : base()
		{
            /*
                0xbe, 0x41
			    0x5: page id
			    0x01: cmd id to upload file packet

			    This is appended in hex format to the front of the payload to specify the 5-byte packet number
			    - Packet 0: 0x00_00_00_00_00
			    - Packet 1: 0x00_00_00_00_01
			    - Packet N: 0x00_00_00_00_N


                be 41 05 01 00 00 00 00 00  41 53 53 4e 42 0d 0a 00
                be 41 05 01 + packet number 5 Bytes + data 256 bytes + 2 byte  dmpsize

                be 41 05 01   0x00 00 00 00 00
                be 41 05 01   0x00 ....


                7A FE 00 00  - checksum

                DATA: FLAG IN 252, DMP Size 253-254, 255 last packet


            */
            // tsip packet id, subid, page, cmd, appended with file size & file type
            SetID(AP_FILE_REQ_ID);
			SetSubID(AP_FILE_REQ_SUB_ID);
			SetPageID(AP_FILE_REQ_PAGE_ID);
			SetCmdID(AP_FILE_UPLOAD_PACKET_CMD_ID);

            // Packet number is narrowed to int and then written as a short, so values above 0xFFFF
            // lose their high bits.
            SetShort(AP_FILE_TRANSFER_PACKET_COUNT_OFFSET, (int)packetnumber);

            // Data starts two bytes after the packet number, right after the short.
            PutData(AP_FILE_TRANSFER_PACKET_COUNT_OFFSET + 2, data);

            // Written after the data so it overwrites any data bytes reaching index 234 or 235.
            SetShort(AP_UPLOAD_SIZE_INDEX, AP_UPLOAD_SIZE_VALUE);
            // file size and file type params will be set thru setters on packet
            IgnoreReadTimeout = true;
            UpdateLength();
			UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == AP_FILE_RESP_ID &&
				response.GetSubID() == AP_FILE_REQ_SUB_ID &&
				response.GetPageID() == AP_FILE_REQ_PAGE_ID &&
				response.GetCmdID() == AP_FILE_UPLOAD_PACKET_CMD_ID)
			{
				result = true;
			}
			return result;
		}

		public override bool ValidateResponse(TSIPPacket response)
		{
			return IsValidResponse(response);
		}
	}
}
