/*
 * Builds a key-press request whose key code goes in the command ID field, followed by four zero
 * data bytes; its response check accepts nothing.
 */
namespace Shifter.Tsip
{
	public class KeyPressTSIPPacket : TSIPPacket
	{
		/// <summary>
		/// The RDI_* codes are ints, so a caller casts one to byte for the constructor.
		/// </summary>
		public const int RDI_UP = 1;
		public const int RDI_DOWN = 2;
		public const int RDI_RIGHT = 3;
		public const int RDI_LEFT = 8;
		public const int RDI_ENTER = 0;
		public const int RDI_ESC = 4;

		public KeyPressTSIPPacket(byte keyCode) : base()
		{
			IgnoreReadTimeout = true;
			// With DoNotRetry set, the request is marked not to be resent.
			DoNotRetry = true;
			SetID(RDI_REQ_ID);
			SetSubID(REQ_SUB_ID);
			SetPageID(0x00);
			SetCmdID(keyCode);
			int offset = PACKET_DATA_IDX;
			PutData(offset++, (byte)0);
			PutData(offset++, (byte)0);
			PutData(offset++, (byte)0);
			PutData(offset++, (byte)0);
            UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			// Always false, so no reply counts as valid.
			return false;
		}

		public override bool ValidateResponse(TSIPPacket response)
		{
			return IsValidResponse(response);
		}
	}
}
