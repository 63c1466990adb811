/*
 * Builds a license list request with four zero data bytes, and matches the reply by ID, sub ID,
 * page ID and command ID only.
 */
namespace Shifter.Tsip
{
	public class LicenseListRequestPacket : TSIPPacket
	{
		public LicenseListRequestPacket()
		{
			SetID(LICENSE_REQ_ID);
			SetSubID(LICENSE_REQ_SUB_ID);
			SetPageID(LICENSE_REQ_PAGE_ID);
			SetCmdID(LICENSE_REQ_CMD_ID);
			int offset = PACKET_DATA_IDX;
			// The first zero byte has no stated meaning; the next two carry the list-on-disk and
			// no-paging choices noted beside them.
			PutData(offset++, (byte)0x00);
			PutData(offset++, (byte)0x00); // list on disk
			PutData(offset++, (byte)0x00); // no paging
			PutData(offset++, (byte)0x00);
            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// No data byte is checked, so any reply with these four header bytes passes.
			if (response.GetID() == LICENSE_RESP_ID && response.GetSubID() == LICENSE_REQ_SUB_ID && response.GetPageID() == LICENSE_REQ_PAGE_ID && response.GetCmdID() == LICENSE_REQ_CMD_ID)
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
