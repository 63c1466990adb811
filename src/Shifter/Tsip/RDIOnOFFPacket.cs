namespace Shifter.Tsip
{
	public class RDIOnOFFPacket : TSIPPacket
	{
		public const byte RDI_MODE_OFF = 0;
		public const byte RDI_MODE_ON = 6;

		/// <summary>
		/// Mode value is sent as the command ID, for example 6 to turn RDI on and 0 to turn it off.
		/// </summary>
		public RDIOnOFFPacket(byte RDI_MODE) : base()
		{
			IgnoreReadTimeout = true;
            SetID(0x8e);
            SetSubID(0x8C);
            SetPageID(0x03);
            SetCmdID(RDI_MODE);
            int offset = 4;
            PutData(offset++, (byte)0);
            PutData(offset++, (byte)0);
            PutData(offset++, (byte)0);
            PutData(offset++, (byte)0);
            UpdateChecksum();
        }

        /// <summary>
        /// Any mode reply on page 0x03 matches; the mode itself is not checked.
        /// </summary>
        public static bool IsValidResponse(TSIPPacket response)
        {
            bool result = false;
            if (response.GetID() == 0x8f &&
                response.GetSubID() == 0x8C &&
                response.GetPageID() == 0x03)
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
