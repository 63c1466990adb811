/*
 * Builds one content read of a license download, asking for a number of bytes from an offset
 * within an already opened file.
 */
namespace Shifter.Tsip
{
	public class LicenseDownloadContentRequest : TSIPPacket
	{
		public LicenseDownloadContentRequest(long fileId, long offset, byte size)
		{
			SetID(LICENSE_DOWNLOAD_REQ_ID);
			SetSubID(LICENSE_DOWNLOAD_REQ_SUB_ID);
			SetPageID(LICENSE_DOWNLOAD_REQ_PAGE_ID);
			SetCmdID(LICENSE_DOWNLOAD_REQ_CMD_ID);
			// Data layout from D = PACKET_DATA_IDX: sub-command at D, file ID at D+1 to D+4,
			// offset at D+5 to D+8, and size at D+9. That makes 10 data bytes, and size is one
			// byte, so at most 255 bytes can be requested.
			int index = PACKET_DATA_IDX;
			PutData(index++, LICENSE_CONTENT_DOWNLOAD_REQ_SUB_CMD_ID);
			PutUInt32(index, fileId);
			index += 4;
			PutUInt32(index, offset);
			index += 4;
			PutData(index++, size);
            UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// The content reply is recognised by its sub-command byte at PACKET_DATA_IDX.
			if (response.GetID() == LICENSE_RESP_ID && response.GetSubID() == LICENSE_DOWNLOAD_REQ_SUB_ID && response.GetPageID() == LICENSE_DOWNLOAD_REQ_PAGE_ID && response.GetCmdID() == LICENSE_DOWNLOAD_REQ_CMD_ID && response.GetByte(PACKET_DATA_IDX) == LICENSE_CONTENT_DOWNLOAD_RESP_SUB_CMD_ID)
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
