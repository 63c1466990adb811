/*
 * Builds a request that sends a file path prefixed by its length, and matches the reply by its
 * four header bytes.
 */
using Shifter.Tsip;

namespace Shifter.Tsip
{
	public class InstallLicenseRequestPacket : TSIPPacket
	{
		public InstallLicenseRequestPacket(string filePath)
		{
			SetID(LICENSE_INSTALL_REQ_ID);
			SetSubID(LICENSE_INSTALL_REQ_SUB_ID);
			SetPageID(LICENSE_INSTALL_REQ_PAGE_ID);
			SetCmdID(LICENSE_INSTALL_REQ_CMD_ID);
			int offset = PACKET_DATA_IDX;
			// The length takes a single byte and no terminator follows the path. The cast keeps
			// only the low 8 bits, so a path of 300 characters would be recorded as 44.
			PutData(offset, (byte)filePath.Length);
			offset++;
			PutString(offset, filePath);

            UpdateChecksum();
			IgnoreReadTimeout = true;
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == LICENSE_RESP_ID && response.GetSubID() == LICENSE_INSTALL_REQ_SUB_ID && response.GetPageID() == LICENSE_INSTALL_REQ_PAGE_ID && response.GetCmdID() == LICENSE_INSTALL_REQ_CMD_ID)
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
