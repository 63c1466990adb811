namespace Shifter.Tsip
{
	public class LicenseDownloadCloseRequest : TSIPPacket
	{
		/// <summary>
		/// Byte 3 after the header selects close; open and content use 1 and 2 on the same command.
		/// </summary>
		public LicenseDownloadCloseRequest(long fileId)
		{
			SetID(0x8e);
			SetSubID(0x93);
			SetPageID(0x15);
			SetCmdID(0x1);
			int offset = 4;
			PutData(offset++, (byte)3);
			PutUInt32(offset, fileId);
			UpdateChecksum();
			IgnoreReadTimeout = true;
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// Reply is matched by the byte at index 4 being 2, not 3 as sent.
			if (response.GetID() == 0x8f && response.GetSubID() == 0x93 && response.GetPageID() == 0x15 && response.GetCmdID() == 0x01 && response.GetByte(4) == 0x2)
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
