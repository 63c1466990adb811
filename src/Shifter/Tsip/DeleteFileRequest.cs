/*
 * Builds a request naming a file path as a zero-terminated string at PACKET_DATA_IDX, and matches
 * its reply.
 */
namespace Shifter.Tsip
{
	public class DeleteFileRequest : TSIPPacket
	{
		public DeleteFileRequest(string filePath)
		{
			SetID(LICENSE_FILE_DELETE_REQ_ID);
			SetSubID(LICENSE_FILE_DELETE_REQ_SUB_ID);
			SetPageID(LICENSE_FILE_DELETE_REQ_PAGE_ID);
			SetCmdID(LICENSE_FILE_DELETE_REQ_CMD_ID);
			// A path of 6 characters fills PACKET_DATA_IDX to PACKET_DATA_IDX + 5, and the
			// terminator lands at + 6.
			PutString(PACKET_DATA_IDX, filePath);
			PutData(PACKET_DATA_IDX + filePath.Length, (byte)0x00); // add a null terminator at the end of the string
            UpdateChecksum();
			IgnoreReadTimeout = true;
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// The reply uses LICENSE_RESP_ID but must echo the request's sub ID, page ID and
			// command ID.
			if (response.GetID() == LICENSE_RESP_ID && response.GetSubID() == LICENSE_FILE_DELETE_REQ_SUB_ID && response.GetPageID() == LICENSE_FILE_DELETE_REQ_PAGE_ID && response.GetCmdID() == LICENSE_FILE_DELETE_REQ_CMD_ID)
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
