namespace Shifter.Tsip
{
	/// <summary>
	/// Four zero bytes after the header select the on-disk list with no paging.
	/// </summary>
	public class LicenseListRequestPacket : TSIPPacket
	{
		public LicenseListRequestPacket()
		{
			SetID(0x8e);
			SetSubID(0xa9);
			SetPageID(0x0a);
			SetCmdID(0x01);
			int offset = 4;
			PutData(offset++, (byte)0x00);
			PutData(offset++, (byte)0x00); // list on disk
			PutData(offset++, (byte)0x00); // no paging
			PutData(offset++, (byte)0x00);
            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == 0x8f && response.GetSubID() == 0xa9 && response.GetPageID() == 0x0a && response.GetCmdID() == 0x01)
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
