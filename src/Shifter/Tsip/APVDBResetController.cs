using Shifter.Tsip;

namespace Shifter.Tsip
{
	public class APVDBResetController : APBasePacket
	{
        public const int FILE_SIZE_IDX = 7;

		/// <summary>
		/// Command ID is supplied by the caller, so one class serves both plain reset and the
		/// switch-app command.
		/// </summary>
		public APVDBResetController(byte cmdId) : base()
		{
            /* 
                RESET CONTROLLER Ver4/5
			 
				   message ID: 0xbe
				   message subID: 0x46
				   page ID: 0x00
				   cmd ID: 0x02

                   cmd id0x02  switch vdb

                  - be 46 00 02 00 5C 

                  - be 46 00 02 00 5C  DLE ETX

                  Response from Shifter Ver4/5
                  - be 46 00 02 00 
                  - 02 00 00 00 00 00 00 00 00 00 00 00 00 00 00 4e 4f 56 4f 20 54 45 53 54 20 76 64 62 00
                  160 6c 

                  reset controller cmd be 46 00 00 00 BC
                  - bf 46 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 4e 4f 56 4f 20 54 45 53 54 20 76 64 62 00

            */

            // tsip packet id, subid, page, cmd, appended with file size & file type
            SetID(AP_FILE_REQ_ID);
			SetSubID(AP_RESET_CONTROLLER_SUB_ID);
			SetPageID(AP_RESET_CONTROLLER_PAGE_ID);
			SetCmdID(cmdId);
            IgnoreReadTimeout = true;
            // file size and file type params will be set thru setters on packet

            UpdateLength();
			UpdateChecksum();
		}

		/// <summary>
		/// Checks only ID and sub-ID, so a reply to any reset command, on any page, is accepted.
		/// </summary>
		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == AP_FILE_RESP_ID &&
				response.GetSubID() == AP_RESET_CONTROLLER_SUB_ID)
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
