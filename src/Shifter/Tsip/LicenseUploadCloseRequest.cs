namespace Shifter.Tsip
{
	/// <summary>
	/// Same layout as the download close but on command 0x02.
	/// </summary>
	public class LicenseUploadCloseRequest : TSIPPacket
	{
		public LicenseUploadCloseRequest(long fileId)
		{
			SetID(0x8e);
			SetSubID(0x93);
			SetPageID(0x15);
			SetCmdID(0x2);
			int offset = 4;
			PutData(offset++, (byte)3);
			PutUInt32(offset, fileId);
			UpdateChecksum();
			IgnoreReadTimeout = true;
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == 0x8f && response.GetSubID() == 0x93 && response.GetPageID() == 0x15 && response.GetCmdID() == 0x02 && response.GetByte(4) == 0x2)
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
