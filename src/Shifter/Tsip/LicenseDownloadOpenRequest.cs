namespace Shifter.Tsip
{
	public class LicenseDownloadOpenRequest : TSIPPacket
	{
		/// <summary>
		/// Operation byte 1 then the null-terminated path.
		/// </summary>
		public LicenseDownloadOpenRequest(string filePath)
		{
			SetID(0x8e);
			SetSubID(0x93);
			SetPageID(0x15);
			SetCmdID(0x1);
			int index = 4;
			PutData(index++, (byte)1);
			PutString(index, filePath);
			PutData(index + filePath.Length, (byte)0); // add a null terminator at the end of the string
            UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// An open reply is identified by 0 at index 4.
			if (response.GetID() == 0x8f && response.GetSubID() == 0x93 && response.GetPageID() == 0x15 && response.GetCmdID() == 0x01 && response.GetByte(4) == 0x00)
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
