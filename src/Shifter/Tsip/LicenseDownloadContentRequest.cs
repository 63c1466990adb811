namespace Shifter.Tsip
{
	public class LicenseDownloadContentRequest : TSIPPacket
	{
		/// <summary>
		/// Payload: operation byte 2, file ID (4 bytes), offset (4 bytes), then the chunk size to
		/// read.
		/// </summary>
		public LicenseDownloadContentRequest(long fileId, long offset, byte size)
		{
			SetID(0x8e);
			SetSubID(0x93);
			SetPageID(0x15);
			SetCmdID(0x1);
			int index = 4;
			PutData(index++, (byte)2);
			PutUInt32(index, fileId);
			index += 4;
			PutUInt32(index, offset);
			index += 4;
			PutData(index++, (byte)size);
            UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// A content reply is identified by 1 at index 4.
			if (response.GetID() == 0x8f && response.GetSubID() == 0x93 && response.GetPageID() == 0x15 && response.GetCmdID() == 0x01 && response.GetByte(4) == 0x1)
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
