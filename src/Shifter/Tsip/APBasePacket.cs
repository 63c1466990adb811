/*
 * Holds the byte constants that the AP request classes write into their header and data fields,
 * and that their IsValidResponse checks compare against. It adds no behaviour to TSIPPacket.
 * Requests use 0xbe as the ID and replies use 0xbf with the same sub ID. Each response check
 * therefore pairs a *_RESP_ID with the request's sub ID and page ID.
 */
using Shifter.Tsip;

namespace Shifter.Tsip
{
	public class APBasePacket : TSIPPacket
	{
		
		public APBasePacket() { }

		/// <summary>
		/// Offset 4 follows the ID, sub ID, page ID and command ID bytes. APConfigPacket and
		/// FieldComputerHeartBeatCommand write their payload from here.
		/// </summary>
		public const int AP_CONFIG_DATA_OFFSET = 4;
		public const byte AP_CONFIG_REQ_ID = 0xbe;
		/// <summary>
		/// Sub ID 0x40 is shared: APDeviceInfoPacket reuses it with page 0x00 and command 0x00, so
		/// only the page ID separates its replies from config replies.
		/// </summary>
		public const byte AP_CONFIG_REQ_SUB_ID = 0x40;
		public const byte AP_CONFIG_PAGE_ID = 0x14;
		public const byte AP_CONFIG_REQ_CMD_ID = 0x00;
		public const byte AP_CONFIG_STORE_CMD_ID = 0x01;
		public const byte AP_CONFIG_RESP_ID = 0xbf;

		public const int AP_FILE_TRANSFER_PACKET_COUNT_OFFSET = 4; // actually 5 bytes
		public const int AP_FILE_TRANSFER_PACKET_SZ = 228; // 250 - 2 - 1 - 1 - 2 - 5 - 1 - 2 - 3 - 5
        public const int AP_FILE_TRANSFER_LAST_PACKET_ID = 0xFFFF;

        public const byte AP_FILE_REQ_ID = 0xbe;
        public const byte AP_FILE_REQ_SUB_ID = 0x41;
		/// <summary>
		/// Page 0x5 carries the VDB upload, download and abort commands. Page 0x6 is used only with
		/// the prepare-download command.
		/// </summary>
		public const byte AP_FILE_REQ_PAGE_ID = 0x5;
		public const byte AP_ADVANCED_CONFIG_FILE_REQ_PAGE_ID = 0x6;

		public const byte AP_FILE_RESP_ID = 0xbf;
		public const byte AP_FILE_RESP_SUB_ID = 0x41;

		// Shared for download and reset controller.
		public const byte AP_PREPARE_FILE_DOWNLOAD_CMD_ID = 0x02;

		// AP_FILE_REQ_SUB_ID=0x41, AP_FILE_REQ_PAGE_ID=0x5
		public const byte AP_PREPARE_VDB_UPLOAD_CMD_ID = 0x00;
		public const byte AP_PREPARE_VDB_UPLOAD_PKT = 0x01;

		// for sending VDB file to controller
		public const byte AP_FILE_DOWNLOAD_PACKET_CMD_ID = 0x03;

		// To cancel file transfer from computer to controller
		public const byte AP_FILE_TRANSFER_ABORT_PACKET_CMD_ID = 0x4;

		/// <summary>
		/// These values equal AP_PREPARE_VDB_UPLOAD_CMD_ID and AP_PREPARE_VDB_UPLOAD_PKT, so on
		/// page 0x5 a reply's command ID alone cannot tell the two pairs apart.
		/// </summary>
		public const byte AP_PREPARE_FILE_UPLOAD_CMD_ID = 0x0;
		public const byte AP_FILE_UPLOAD_PACKET_CMD_ID = 0x1;

		/// <summary>
		/// Reset requests send AP_FILE_REQ_ID with this sub ID. APVDBResetController accepts any
		/// reply whose sub ID matches, whatever its page or command.
		/// </summary>
		public const byte AP_RESET_CONTROLLER_SUB_ID = 0x46;
		public const byte AP_RESET_CONTROLLER_PAGE_ID = 0x00;
		public const byte AP_RESET_CONTROLLER_SWITCH_APP_ID = 0x02;
		public const byte AP_RESET_CONTROLLER_RETURN_MODE = 0x00;

		// last two bytes
		public const byte AP_UPLOAD_SIZE_INDEX = 234;
		public const byte AP_UPLOAD_SIZE_VALUE = 233;

		// AP_PRODUCT_INFO_REQUEST = be 4c 01 00

		// External Heart beat
		public const byte PROJECT_ID_CMD = 0xBE;
		/// <summary>
		/// A heartbeat request has the header 0xBE 0x4C 0x01 0x00, followed by
		/// FIELD_COMPUTER_VERSION and FIELD_COMPUTER_FIELD_STATE at offsets 4 and 5. Its reply
		/// carries command 0x01 in place of 0x00.
		/// </summary>
		public const byte SUB_ID_EXTERNAL_DEVICE = 0x4C;
		public const byte PAGE_ID_FIELD_COMPUTER = 0x01;
		public const byte FIELD_COMPUTER_HEARTBEAT_CMD = 0x00;
		public const byte FIELD_COMPUTER_VERSION = 0x41;
		public const byte FIELD_COMPUTER_FIELD_STATE = 0x01;
		public const byte FIELD_COMPUTER_CONTROL_STATE = 0x0B;
		public const byte DATA_LENGTH = 0x05;

		public const byte PROJECT_CMD_ID_RESP = 0xBF;
		public const byte FIELD_COMPUTER_HEARTBEAT_CMD_RESP = 0x01;
    }
}
