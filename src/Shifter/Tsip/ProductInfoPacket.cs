/*
 * Builds a product-info request of three header bytes and 14 zero bytes, and lists the byte
 * offsets of the reply's fields.
 */
namespace Shifter.Tsip
{
	public class ProductInfoPacket : TSIPPacket {
	    public static int RESPONSE_SIZE = 109; // Update Length value in port when Product Info gets bigger

	    public static int RESPONSE_ID_IDX = 0;
	    public static int RESPONSE_SUB_ID_IDX = 1;
	    public static int RESPONSE_CONFIG_ID_IDX = 2;

	    /// <summary>
	    /// By the gaps between indexes, the product number spans 3 to 22 (20 bytes) and the name
	    /// spans 23 to 40 (18 bytes).
	    /// </summary>
	    public static int RESPONSE_PRODUCT_NUMBER_IDX = 3;

	    public static int RESPONSE_PRODUCT_NAME_IDX = 23;
	    public static int RESPONSE_PRODUCT_ABBR_NAME_IDX = 41;

	    public ProductInfoPacket() : base()
		{
			SetID(PRODUCT_INFO_REQ_PACKET_ID);
			SetSubID(PRODUCT_INFO_REQ_SUB_ID);
			SetPageID(PRODUCT_INFO_REQ_CONFIG_ID);

			// No command ID is set, so the loop fills offsets 3 to 16 with zeros.
			int offset = 3;
			for (int i = 0; i < 14; i++)
				PutData(offset++, (byte)0);

            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			// Matches on ID, sub ID and page ID only; reply size is not checked.
			if (response.GetID() == PRODUCT_INFO_RESP_PACKET_ID && response.GetSubID() == PRODUCT_INFO_REQ_SUB_ID && response.GetPageID() == PRODUCT_INFO_REQ_CONFIG_ID)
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
