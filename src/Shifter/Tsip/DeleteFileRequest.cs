namespace Shifter.Tsip
{
	/// <summary>
	/// Asks the controller to delete the file at the given path.
	/// </summary>
	public class DeleteFileRequest : TSIPPacket
	{
		public DeleteFileRequest(string filePath)
		{
			SetID(0x8e);
			SetSubID(0x93);
			SetPageID(0x15);
			SetCmdID(0x03);
			PutString(4, filePath);
			// Path bytes are followed by a zero terminator; length is not updated here before the
			// checksum.
			PutData(4 + filePath.Length, (byte)0x00); // add a null terminator at the end of the string
            UpdateChecksum();
			IgnoreReadTimeout = true;
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == 0x8f && response.GetSubID() == 0x93 && response.GetPageID() == 0x15 && response.GetCmdID() == 0x03)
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
