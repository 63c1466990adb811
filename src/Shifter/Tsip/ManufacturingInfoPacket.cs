/*
 * Builds a manufacturing-info request of three header bytes and 14 zero bytes, and lists the byte
 * offsets of the reply's fields.
 */
namespace Shifter.Tsip
{
	public class ManufacturingInfoPacket : TSIPPacket {
	    /// <summary>
	    /// These are static, not const, so other code can change them at run time.
	    /// </summary>
	    public static int RESPONSE_SIZE = 35;

	    public static int RESPONSE_ID_IDX = 0;
	    public static int RESPONSE_SUB_ID_IDX = 1;
	    public static int RESPONSE_CONFIG_ID_IDX = 2;

	    public static int RESPONSE_RESULT_IDX = 3;
	    /// <summary>
	    /// The serial number runs from 4 up to the unique ID at 20, which is 16 bytes, and the
	    /// unique ID spans 20 to 23 before the day at 24.
	    /// </summary>
	    public static int RESPONSE_SERIAL_NUMBER_IDX = 4;
	    public static int RESPONSE_UNIQUE_ID_IDX = 20;
	    public static int RESPONSE_MFG_DAY_IDX = 24;
	    public static int RESPONSE_MFG_MONTH_IDX = 25;
	    public static int RESPONSE_MFG_YEAR_IDX = 26;

	    /// <summary>
	    /// Bytes 27 and 31 have no index of their own here.
	    /// </summary>
	    public static int RESPONSE_VERSION_MAJOR_IDX = 28;
	    public static int RESPONSE_VERSION_MINOR_IDX = 29;
	    public static int RESPONSE_VERSION_BUILD_IDX = 30;
	    public static int RESPONSE_VERSION_TYPE_IDX = 32;

	    public ManufacturingInfoPacket() : base()
		{
			SetID(MANUFACT_INFO_REQ_PACKET_ID);
			SetSubID(MANUFACT_INFO_REQ_SUB_ID);
			SetPageID(MANUFACT_INFO_REQ_CONFIG_ID);

			// No command ID is set, so the zero bytes start at offset 3, right after the page ID,
			// and the loop fills offsets 3 to 16.
			int offset = 3;
			for (int i = 0; i < 14; i++)
				PutData(offset++, (byte)0);

            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// Matches on ID, sub ID and page ID only; the reply length is not checked against
			// RESPONSE_SIZE.
			if (response.GetID() == MANUFACT_INFO_RESP_PACKET_ID && response.GetSubID() == MANUFACT_INFO_REQ_SUB_ID && response.GetPageID() == MANUFACT_INFO_REQ_CONFIG_ID)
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
