/*
 * Builds a request that reads the setting named by a tap label or, when a value is given, stores
 * it, and recognises the reply to either.
 */
using Shifter.Tsip;

namespace Shifter.Tsip
{
	public class APConfigPacket : APBasePacket

	{
		public APConfigPacket(string tap, string value = "") : base()
		{
			SetID(AP_CONFIG_REQ_ID);
			SetSubID(AP_CONFIG_REQ_SUB_ID);
			SetPageID(AP_CONFIG_PAGE_ID);
            IgnoreReadTimeout = true;
			// A null or empty value selects a read, and only the label is written, starting at
			// offset 4.
			if (string.IsNullOrEmpty(value))
			{
				SetCmdID(AP_CONFIG_REQ_CMD_ID);
				PutString(AP_CONFIG_DATA_OFFSET, tap);
			}
			else
			{
				SetCmdID(AP_CONFIG_STORE_CMD_ID);
				PutString(AP_CONFIG_DATA_OFFSET, tap);
				// The value follows the label with no separator: tap "trw" with value "2.5" fills
				// offsets 4 to 6, then 7 to 9.
				PutString(AP_CONFIG_DATA_OFFSET + tap.Length, value);
			}
			UpdateLength();
			UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// The command ID is not checked, so replies to both reads and stores pass.
			if (response.GetID() == AP_CONFIG_RESP_ID &&
				response.GetSubID() == AP_CONFIG_REQ_SUB_ID &&
				response.GetPageID() == AP_CONFIG_PAGE_ID)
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
