/*
 * Builds a request with page 0x00 and command 0x00 under the config sub ID, and accepts a reply
 * only if it echoes both of those bytes.
 */
using Shifter.Tsip;

namespace Shifter.Tsip
{
	public class APDeviceInfoPacket : APBasePacket
	{
		public APDeviceInfoPacket() : base()
		{
			/*
			    0xbe, 0x40
			    0x00
			    0x00
			*/
			SetID(AP_CONFIG_REQ_ID);
			SetSubID(AP_CONFIG_REQ_SUB_ID);
			SetPageID(0x00);
			SetCmdID(0x00);
            IgnoreReadTimeout = true;

            UpdateLength();
			UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == AP_CONFIG_RESP_ID &&
				response.GetSubID() == AP_CONFIG_REQ_SUB_ID &&
				response.GetPageID() == 0x00 &&
				response.GetCmdID() == 0x00)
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
