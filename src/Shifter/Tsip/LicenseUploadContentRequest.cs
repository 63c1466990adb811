/*
 * Builds one chunk of a license upload: the sub-command, file ID, offset, chunk length and the
 * chunk bytes.
 */
namespace Shifter.Tsip
{
	public class LicenseUploadContentRequest : TSIPPacket
	{
		public LicenseUploadContentRequest(long fileId, long offset, byte[] data)
		{
			SetID(LICENSE_UPLOAD_REQ_ID);
			SetSubID(LICENSE_UPLOAD_REQ_SUB_ID);
			SetPageID(LICENSE_UPLOAD_REQ_PAGE_ID);
			SetCmdID(LICENSE_UPLOAD_REQ_CMD_ID);
			// For a 100-byte chunk from D = PACKET_DATA_IDX: sub-command at D, file ID at D+1 to
			// D+4, offset at D+5 to D+8, 100 at D+9, and data at D+10 to D+109.
			int index = PACKET_DATA_IDX;
			PutData(index++, LICENSE_CONTENT_UPLOAD_REQ_SUB_CMD_ID);
			PutUInt32(index, fileId);
			index += 4;
			PutUInt32(index, offset);
			index += 4;
			// The length is one byte, so a chunk of 256 bytes or more would have its length wrap;
			// 300 gives 44.
			PutData(index++, (byte)data.Length);
			PutData(index, data);
            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// The content reply is recognised by its sub-command byte at PACKET_DATA_IDX.
			if (response.GetID() == LICENSE_RESP_ID && response.GetSubID() == LICENSE_UPLOAD_REQ_SUB_ID && response.GetPageID() == LICENSE_UPLOAD_REQ_PAGE_ID && response.GetCmdID() == LICENSE_UPLOAD_REQ_CMD_ID && response.GetByte(PACKET_DATA_IDX) == LICENSE_CONTENT_UPLOAD_RESP_SUB_CMD_ID)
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
