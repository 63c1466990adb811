using Shifter.Tsip;

namespace Shifter.Tsip
{
	/// <summary>
	/// Path is sent length-prefixed with one byte, so paths longer than 255 characters wrap the
	/// length.
	/// </summary>
	public class InstallLicenseRequestPacket : TSIPPacket
	{
		public InstallLicenseRequestPacket(string filePath)
		{
			SetID(0x8e);
			SetSubID(0xa9);
			SetPageID(0x01);
			SetCmdID(0x05);
			int offset = 4;
			PutData(offset, (byte)filePath.Length);
			offset++;
			PutString(offset, filePath);

            UpdateChecksum();
			IgnoreReadTimeout = true;
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == 0x8f && response.GetSubID() == 0xa9 && response.GetPageID() == 0x01 && response.GetCmdID() == 0x05)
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
