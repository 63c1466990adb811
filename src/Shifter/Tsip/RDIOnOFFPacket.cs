/*
 * Builds a request that switches the RDI mode, carried in the command ID, with four zero data
 * bytes, and recognises its reply.
 */
namespace Shifter.Tsip
{
	public class RDIOnOFFPacket : TSIPPacket
	{
		/// <summary>
		/// RDI_MODE_OFF and RDI_MODE_ON are the two modes defined here; any other byte passed in is
		/// sent as is.
		/// </summary>
		public const byte RDI_MODE_OFF = 0;
		public const byte RDI_MODE_ON = 6;

		public RDIOnOFFPacket(byte rdiMode) : base()
		{
			IgnoreReadTimeout = true;
            SetID(RDI_REQ_ID);
            SetSubID(REQ_SUB_ID);
            SetPageID(RDI_CONFIG_ID);
            // The mode goes in the command field, not in the data.
            SetCmdID(rdiMode);
            int offset = PACKET_DATA_IDX;
            PutData(offset++, (byte)0);
            PutData(offset++, (byte)0);
            PutData(offset++, (byte)0);
            PutData(offset++, (byte)0);
            UpdateChecksum();
        }

        public static bool IsValidResponse(TSIPPacket response)
        {
            bool result = false;
            // The command ID is not checked, so replies to on and off requests both pass.
            if (response.GetID() == RDI_RESP_ID &&
                response.GetSubID() == REQ_SUB_ID &&
                response.GetPageID() == RDI_CONFIG_ID)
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
