using Shifter.Tsip;

namespace Shifter.Tsip
{
	/// <summary>
	/// Sent without a packet number until SetPacketNumber is called.
	/// </summary>
	internal class APFileUploadPacket : APBasePacket
	{
		public const int PACKET_NUMBER_IDX = 5;
		public APFileUploadPacket() : base()
        {
		    /*
			    0xbe, 0x41
			    0x5: page id
			    0x01: cmd id to upload file packet

			    This is appended in hex format to the front of the payload to specify the 5-byte packet number
			    - Packet 0: 0x00_00_00_00_00
			    - Packet 1: 0x00_00_00_00_01
			    - Packet N: 0x00_00_00_00_N
			*/
			SetID(AP_FILE_REQ_ID);
			SetSubID(AP_FILE_REQ_SUB_ID);
			SetPageID(AP_FILE_REQ_PAGE_ID);
			SetCmdID(AP_FILE_UPLOAD_PACKET_CMD_ID);

            UpdateLength();
			UpdateChecksum();
		}
        
		/// <summary>
		/// Checksum is computed in the constructor, so calling UpdateChecksum after this is
		/// required for the number to be covered.
		/// </summary>
		public void SetPacketNumber(int packetNumber)
        {
            SetShort(AP_FILE_TRANSFER_PACKET_COUNT_OFFSET, packetNumber);
        }

		/// <summary>
		/// Always false, so no reply is ever matched to this request.
		/// </summary>
		public static bool IsValidResponse(TSIPPacket response)
		{
			return false;
		}

		public override bool ValidateResponse(TSIPPacket response)
		{
			return IsValidResponse(response);
		}
	}
}
