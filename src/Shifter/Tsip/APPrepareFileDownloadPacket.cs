using Shifter.Tsip;

namespace Shifter.Tsip
{
	/// <summary>
	/// Uses the advanced-config page (0x06) rather than the file page used by the VDB upload
	/// prepare.
	/// </summary>
	public class APPrepareFileDownloadPacket : APBasePacket
	{
        public const int FILE_SIZE_IDX = 7;

		public APPrepareFileDownloadPacket() : base()
		{
            /* Prepare the controller to receive and store a file
			  Inputs:
				   File Size (bytes)
				   File Type (deottprefs: AP_FILE_TYPE)
			   
				   message ID: 0xbe
				   message subID: 0x41
				   page ID: 0x06
				   cmd ID: 0x02

                  - 74 62 2F 61 73 6E 65 74 2E 76 64 62 00  (29)
                  - PUT DATA /asnet.vdb CRLF
                  - be 41 06 02 00 
                  - 00 00 00 02 1a   0x0001a2 417 bytes

                 -  be 41 06 02 00 00 00 00 02 03 DLE ETX
            */

            // tsip packet id, subid, page, cmd, appended with file size & file type
            SetID(AP_FILE_REQ_ID);
			SetSubID(AP_FILE_REQ_SUB_ID);
			SetPageID(AP_ADVANCED_CONFIG_FILE_REQ_PAGE_ID);
			SetCmdID(AP_PREPARE_FILE_DOWNLOAD_CMD_ID);
            // File size and type are not set here; callers must add them and recompute length and
            // checksum afterwards.
            IgnoreReadTimeout = true;
            // file size and file type params will be set thru setters on packet

            UpdateLength();
			UpdateChecksum();
		}

		/// <summary>
		/// Response must echo page 0x06 and the prepare-download command.
		/// </summary>
		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == AP_FILE_RESP_ID &&
				response.GetSubID() == AP_FILE_REQ_SUB_ID &&
				response.GetPageID() == AP_ADVANCED_CONFIG_FILE_REQ_PAGE_ID &&
				response.GetCmdID() == AP_PREPARE_FILE_DOWNLOAD_CMD_ID)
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
