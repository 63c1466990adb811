using Shifter.Tsip;

namespace Shifter.Tsip
{
	/// <summary>
	/// Prepare step for uploading files from the controller; sent with no file index payload as
	/// built here.
	/// </summary>
	internal class APPrepareFileUploadPacket : APBasePacket
	{
        public const int FILE_SIZE_IDX = 5;
		public APPrepareFileUploadPacket() : base()
        {
            /* Initiate the file upload
			    Inputs:
				    one byte for each file type supported (deottprefs: AP_FILE_TYPE)

                SENDprefs packet to start transfer, wait for response
			    <DLE>
			    'p'   0x70
			    0x05  length
			    'U'   Upload
			    <index of file to upload>
			    <DLE>
			    <ETX>

			    RECEIVEprefs response
			    <DLE>
			    'r'            0x72
			    0x0C           Length
			    0x02           file index
			    0x03           file id  (AP_FILE_TYPE)
			    <version - 4 bytes) byte0.byte1.byte2.byte3
			    0x00           status
			    <DLE>
			    <ETX>
			    ~~~~*/
			SetID(AP_FILE_REQ_ID);
			SetSubID(AP_FILE_REQ_SUB_ID);
			SetPageID(AP_FILE_REQ_PAGE_ID);
			SetCmdID(AP_PREPARE_FILE_UPLOAD_CMD_ID);

			UpdateLength();
			UpdateChecksum();
		}

		/// <summary>
		/// Always false: no reply is accepted as a match.
		/// </summary>
		public static bool IsValidResponse(TSIPPacket response)
		{
			return false;
		}

		public override bool ValidateResponse(TSIPPacket response)
		{
			return IsValidResponse(response);
		}
	}
}
