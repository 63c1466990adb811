namespace Shifter.Tsip
{
	/// <summary>
	/// Asks the unit for one line of its remote display: 8E 8C 01 00 and four zero bytes. The reply
	/// 8F 8C 01 carries, from index 3, cursor X, cursor Y, cursor mode, line number, 17 bytes of line
	/// text, 5 reserved bytes and the flags.
	/// </summary>
	public class AgRemoteDataPacket : TSIPPacket
	{
		public const byte RDI_DATA_PAGE_ID = 0x01;

		private const int CURSOR_X_IDX = 3;
		private const int CURSOR_Y_IDX = 4;
		private const int CURSOR_MODE_IDX = 5;
		private const int LINE_NUMBER_IDX = 6;
		private const int LINE_CONTENTS_IDX = 7;
		private const int LINE_CONTENTS_LENGTH = 17;
		private const int RESERVED_IDX = LINE_CONTENTS_IDX + LINE_CONTENTS_LENGTH;
		private const int RESERVED_LENGTH = 5;
		private const int FLAGS_IDX = RESERVED_IDX + RESERVED_LENGTH;

		public AgRemoteDataPacket() : base()
		{
			IgnoreReadTimeout = true;
			SetID(RDI_REQ_ID);
			SetSubID(REQ_SUB_ID);
			SetPageID(RDI_DATA_PAGE_ID);
			SetCmdID(0x00);
			int offset = PACKET_DATA_IDX;
			PutData(offset++, (byte)0);
			PutData(offset++, (byte)0);
			PutData(offset++, (byte)0);
			PutData(offset++, (byte)0);
			UpdateChecksum();
		}

		/// <summary>
		/// A display line reply, long enough to hold the flags byte.
		/// </summary>
		public static bool IsValidResponse(TSIPPacket response)
		{
			return response.DataBuffer.Count > FLAGS_IDX &&
				response.GetByte(RESP_ID_IDX) == RDI_RESP_ID &&
				response.GetByte(RESP_SUB_ID_IDX) == REQ_SUB_ID &&
				response.GetByte(RESP_EXTENDED_SUB_ID_IDX) == RDI_DATA_PAGE_ID;
		}

		public override bool ValidateResponse(TSIPPacket response)
		{
			return IsValidResponse(response);
		}

		public static TSIPRDIDisplayContent GetDisplayContent(TSIPPacket response)
		{
			byte[] data = response.DataBuffer.ToArray();
			var content = new TSIPRDIDisplayContent();
			content.SetCursorX(data[CURSOR_X_IDX]);
			content.SetCursorY(data[CURSOR_Y_IDX]);
			content.SetCursorMode(data[CURSOR_MODE_IDX]);
			content.SetLineNumber(data[LINE_NUMBER_IDX]);
			content.SetLineContents(data.Skip(LINE_CONTENTS_IDX).Take(LINE_CONTENTS_LENGTH).ToArray());
			content.SetReserved(data.Skip(RESERVED_IDX).Take(RESERVED_LENGTH).ToArray());
			content.SetFlags(data[FLAGS_IDX]);
			content.SetDisplayContent(response.ExtractString(LINE_CONTENTS_IDX, RESERVED_IDX));
			return content;
		}
	}
}
