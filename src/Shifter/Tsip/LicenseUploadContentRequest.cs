namespace Shifter.Tsip
{
	public class LicenseUploadContentRequest : TSIPPacket
	{
		/// <summary>
		/// Data length is written as one byte, so chunks over 255 bytes wrap the length field.
		/// </summary>
		public LicenseUploadContentRequest(long fileId, long offset, byte[] data)
		{
			SetID(0x8e);
			SetSubID(0x93);
			SetPageID(0x15);
			SetCmdID(0x2);
			int index = 4;
			PutData(index++, (byte)2);
			PutUInt32(index, fileId);
			index += 4;
			PutUInt32(index, offset);
			index += 4;
			PutData(index++, (byte)data.Length);
			PutData(index, data);
            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == 0x8f && response.GetSubID() == 0x93 && response.GetPageID() == 0x15 && response.GetCmdID() == 0x02 && response.GetByte(4) == 0x1)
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
