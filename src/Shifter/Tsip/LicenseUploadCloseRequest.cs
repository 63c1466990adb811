/*
 * Builds the close step of a license upload: the close sub-command byte, then the file ID as four
 * bytes.
 */
namespace Shifter.Tsip
{
	public class LicenseUploadCloseRequest : TSIPPacket
	{
		public LicenseUploadCloseRequest(long fileId)
		{
			SetID(LICENSE_UPLOAD_REQ_ID);
			SetSubID(LICENSE_UPLOAD_REQ_SUB_ID);
			SetPageID(LICENSE_UPLOAD_REQ_PAGE_ID);
			SetCmdID(LICENSE_UPLOAD_REQ_CMD_ID);
			int offset = PACKET_DATA_IDX;
			PutData(offset++, LICENSE_CLOSE_UPLOAD_REQ_SUB_CMD_ID);
			// The file ID comes from the open step's reply and is passed as a long, written into
			// four bytes.
			PutUInt32(offset, fileId);
			UpdateChecksum();
			IgnoreReadTimeout = true;
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// Upload replies share their header bytes, so the close reply is picked out by its
			// sub-command at PACKET_DATA_IDX.
			if (response.GetID() == LICENSE_RESP_ID && response.GetSubID() == LICENSE_UPLOAD_REQ_SUB_ID && response.GetPageID() == LICENSE_UPLOAD_REQ_PAGE_ID && response.GetCmdID() == LICENSE_UPLOAD_REQ_CMD_ID && response.GetByte(PACKET_DATA_IDX) == LICENSE_CLOSE_UPLOAD_RESP_SUB_CMD_ID)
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
