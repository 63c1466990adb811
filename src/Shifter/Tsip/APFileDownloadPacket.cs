using Shifter.Tsip;

namespace Shifter.Tsip
{
	/// <summary>
	/// Request for one file chunk from the controller, identified by packet number.
	/// </summary>
	public class APFileDownloadPacket : APBasePacket
	{
		public const int PACKET_NUMBER_IDX = 5;
		public APFileDownloadPacket(int packetNumber):base()
		{
		    /*
			    0xbe, 0x41
			    0x5: page id
			    0x03: cmd id to download file packet - 0x01: cmd id to upload file packet

			    This is appended in hex format to the front of the payload to specify the 5-byte packet number
			    - Packet 0: 0x00_00_00_00_00
			    - Packet 1: 0x00_00_00_00_01
			    - Packet N: 0x00_00_00_00_N
			*/
			SetID(AP_FILE_REQ_ID);
			SetSubID(AP_FILE_REQ_SUB_ID);
			SetPageID(AP_FILE_REQ_PAGE_ID);
			SetCmdID(AP_FILE_DOWNLOAD_PACKET_CMD_ID);
			// Packet number is written as five big-endian bytes at offset 4: a zero byte, then the int.
			PutData(AP_FILE_TRANSFER_PACKET_COUNT_OFFSET, EMPTY);
			SetInt(AP_FILE_TRANSFER_PACKET_COUNT_OFFSET + 1, packetNumber);

            UpdateLength();
			UpdateChecksum();
		}

		/// <summary>
		/// Accepts only the reply whose command ID matches this download command.
		/// </summary>
		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == AP_FILE_RESP_ID && 
				response.GetSubID() == AP_FILE_REQ_SUB_ID && 
				response.GetPageID() == AP_FILE_REQ_PAGE_ID && 
				response.GetCmdID() == AP_FILE_DOWNLOAD_PACKET_CMD_ID)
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
