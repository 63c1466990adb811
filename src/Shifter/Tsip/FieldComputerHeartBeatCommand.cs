/*
 * Builds the external-device heartbeat, carrying a version byte and a field-state byte, and
 * recognises its reply.
 */
namespace Shifter.Tsip
{
	public class FieldComputerHeartBeatCommand : APBasePacket
	{
        public FieldComputerHeartBeatCommand() : base()
        {
            SetID(PROJECT_ID_CMD);
            SetSubID(SUB_ID_EXTERNAL_DEVICE);
            SetPageID(PAGE_ID_FIELD_COMPUTER);
            SetCmdID(FIELD_COMPUTER_HEARTBEAT_CMD);
            PutData(AP_CONFIG_DATA_OFFSET, FIELD_COMPUTER_VERSION);
            PutData(AP_CONFIG_DATA_OFFSET + 1, FIELD_COMPUTER_FIELD_STATE);
            // The length is set to DATA_LENGTH directly instead of being computed by UpdateLength.
            SetLength(DATA_LENGTH);
            UpdateChecksum();
        }

        public new static bool IsValidResponse(TSIPPacket response)
        {
            bool result = false;
            // The reply keeps the sub ID and page ID but must carry
            // FIELD_COMPUTER_HEARTBEAT_CMD_RESP, not the request's command 0x00.
            if (response.GetID() == PROJECT_CMD_ID_RESP &&
                response.GetSubID() == SUB_ID_EXTERNAL_DEVICE &&
                response.GetPageID() == PAGE_ID_FIELD_COMPUTER &&
                response.GetCmdID() == FIELD_COMPUTER_HEARTBEAT_CMD_RESP)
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
