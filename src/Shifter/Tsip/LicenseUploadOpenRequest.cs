/*
 * Builds the open step of a license upload: the open sub-command byte, then the zero-terminated
 * target path.
 */
namespace Shifter.Tsip
{
	public class LicenseUploadOpenRequest : TSIPPacket
	{
		public LicenseUploadOpenRequest(string filePath)
		{
			SetID(LICENSE_UPLOAD_REQ_ID);
			SetSubID(LICENSE_UPLOAD_REQ_SUB_ID);
			SetPageID(LICENSE_UPLOAD_REQ_PAGE_ID);
			SetCmdID(LICENSE_UPLOAD_REQ_CMD_ID);
			int index = PACKET_DATA_IDX;
			PutData(index++, LICENSE_OPEN_UPLOAD_REQ_SUB_CMD_ID);
			PutString(index, filePath);
			// For a 5-character path, the path fills D+1 to D+5 and the terminator lands at D+6.
			PutData(index + filePath.Length, (byte)0); // add a null terminator at the end of the string
            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// The open reply is recognised by its sub-command byte at PACKET_DATA_IDX.
			if (response.GetID() == LICENSE_RESP_ID && response.GetSubID() == LICENSE_UPLOAD_REQ_SUB_ID && response.GetPageID() == LICENSE_UPLOAD_REQ_PAGE_ID && response.GetCmdID() == LICENSE_UPLOAD_REQ_CMD_ID && response.GetByte(PACKET_DATA_IDX) == LICENSE_OPEN_UPLOAD_RESP_SUB_CMD_ID)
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
