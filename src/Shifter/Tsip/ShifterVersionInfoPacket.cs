/*
 * Builds a firmware version request that sets only the ID, and accepts a reply with the version
 * reply ID and at least 11 bytes.
 */
using Shifter.Tsip;

namespace Shifter.Tsip
{
	public class ShifterVersionInfoPacket : TSIPPacket {
        public ShifterVersionInfoPacket() : base()
		{
			SetID(FIRMWARE_VERSION_REQ_PACKET_ID);
			UpdateChecksum();
		}

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// A reply of 10 bytes fails even when its ID matches.
			if (response.GetID() == VERSION_RESP_PACKET_ID && response.DataBuffer.Count >= 11)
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
