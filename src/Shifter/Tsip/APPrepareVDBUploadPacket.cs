using Shifter.Tsip;

namespace Shifter.Tsip
{
	/// <summary>
	/// Same framing as the download prepare but on page 0x05 with command 0x00.
	/// </summary>
	public class APPrepareVDBUploadPacket : APBasePacket
	{
        public const int FILE_SIZE_IDX = 7;

		public APPrepareVDBUploadPacket() : base()
		{
            /* Prepare the controller to receive and store a file
			  Inputs:
				   File Size (bytes)
				   File Type (deottprefs: AP_FILE_TYPE)
			   
				   message ID: 0xbe
				   message subID: 0x41
				   page ID: 0x05
				   cmd ID: 0x00

                  - 74 62 2F 61 73 6E 65 74 2E 76 64 62 00  (29)
                  - PUT DATA /asnet.vdb CRLF
                  - be 41 05 00 41 55 
                  - 00 00 00 02 1a   0x0041A5 ( 1 ) for 417 bytes/VDB file

                 -  be 41 05 00 41 55 00 00 00 02 1A  DLE ETX

            */

            // tsip packet id, subid, page, cmd, appended with file size & file type
            SetID(AP_FILE_REQ_ID);
			SetSubID(AP_FILE_REQ_SUB_ID);
			SetPageID(AP_FILE_REQ_PAGE_ID);
			SetCmdID(AP_PREPARE_VDB_UPLOAD_CMD_ID);
            // Any file size or type data added later requires length and checksum to be updated
            // again.
            IgnoreReadTimeout = true;
            // file size and file type params will be set thru setters on packet

            UpdateLength();
			UpdateChecksum();
		}

		/// <summary>
		/// Reply must carry page 0x05 and command 0x00.
		/// </summary>
		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == AP_FILE_RESP_ID &&
				response.GetSubID() == AP_FILE_REQ_SUB_ID &&
				response.GetPageID() == AP_FILE_REQ_PAGE_ID &&
				response.GetCmdID() == AP_PREPARE_VDB_UPLOAD_CMD_ID)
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
