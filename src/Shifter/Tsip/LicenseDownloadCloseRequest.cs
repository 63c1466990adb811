/*
 * Builds the close step of a license download: the close sub-command byte, then the file ID as
 * four bytes.
 */
namespace Shifter.Tsip
{
	public class LicenseDownloadCloseRequest : TSIPPacket
	{
		public LicenseDownloadCloseRequest(long fileId)
		{
			SetID(LICENSE_DOWNLOAD_REQ_ID);
			SetSubID(LICENSE_DOWNLOAD_REQ_SUB_ID);
			SetPageID(LICENSE_DOWNLOAD_REQ_PAGE_ID);
			SetCmdID(LICENSE_DOWNLOAD_REQ_CMD_ID);
			int offset = PACKET_DATA_IDX;
			PutData(offset++, LICENSE_CLOSE_DOWNLOAD_REQ_SUB_CMD_ID);
			// The file ID comes from the open step's reply and is passed as a long, written into
			// four bytes.
			PutUInt32(offset, fileId);
			UpdateChecksum();
			IgnoreReadTimeout = true;
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// Open, content and close replies share ID, sub ID, page ID and command ID. Only the
			// sub-command byte at PACKET_DATA_IDX tells this close reply apart.
			if (response.GetID() == LICENSE_RESP_ID && response.GetSubID() == LICENSE_DOWNLOAD_REQ_SUB_ID && response.GetPageID() == LICENSE_DOWNLOAD_REQ_PAGE_ID && response.GetCmdID() == LICENSE_DOWNLOAD_REQ_CMD_ID && response.GetByte(PACKET_DATA_IDX) == LICENSE_CLOSE_DOWNLOAD_RESP_SUB_CMD_ID)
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
