namespace Shifter.Tsip
{
	/// <summary>
	/// Starts an upload of a licence file to the path given, null-terminated.
	/// </summary>
	public class LicenseUploadOpenRequest : TSIPPacket
	{
		public LicenseUploadOpenRequest(string filePath)
		{
			SetID(0x8e);
			SetSubID(0x93);
			SetPageID(0x15);
			SetCmdID(0x2);
			int index = 4;
			PutData(index++, (byte)1);
			PutString(index, filePath);
			PutData(index + filePath.Length, (byte)0); // add a null terminator at the end of the string
            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == 0x8f && response.GetSubID() == 0x93 && response.GetPageID() == 0x15 && response.GetCmdID() == 0x02 && response.GetByte(4) == 0x00)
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
