/*
 * Builds a request carrying only the four header bytes, with the abort command on the file page;
 * its response check rejects every reply.
 */
namespace Shifter.Tsip
{
	internal class APFileTransferAbortPacket : APBasePacket
	{
		public APFileTransferAbortPacket(int packetNumber) : base()
		{
			/*
			    0xbe, 0x41
			    0x5: page id
			    0x04 cmd id to abort upload

			*/
			SetID(AP_FILE_REQ_ID);
			SetSubID(AP_FILE_REQ_SUB_ID);
			SetPageID(AP_FILE_REQ_PAGE_ID);
			SetCmdID(AP_FILE_TRANSFER_ABORT_PACKET_CMD_ID);

			UpdateLength();
			UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			// Always false, so no reply ever counts as valid for this request.
			return false;
		}

		public override bool ValidateResponse(TSIPPacket response)
		{
			return IsValidResponse(response);
		}
	}
}
