namespace Shifter.Tsip
{
	public class ProductInfoPacket : TSIPPacket {
	    /// <summary>
	    /// If the product info reply grows, this size must grow with it.
	    /// </summary>
	    public static int RESPONSE_SIZE = 109; // Update Length value in port when Product Info gets bigger

	    public static int RESPONSE_ID_IDX = 0;
	    public static int RESPONSE_SUB_ID_IDX = 1;
	    public static int RESPONSE_CONFIG_ID_IDX = 2;

	    public static int RESPONSE_PRODUCT_NUMBER_IDX = 3;

	    public static int RESPONSE_PRODUCT_NAME_IDX = 23;
	    public static int RESPONSE_PRODUCT_ABBR_NAME_IDX = 41;

	    public ProductInfoPacket() : base()
		{
			SetID(0x8e);
			SetSubID(0xa6);
			SetPageID(0x26);

			// Same padding as the manufacturing request: 14 zero bytes from index 3.
			int offset = 3;
			for (int i = 0; i < 14; i++)
				PutData(offset++, (byte)0);

            UpdateChecksum();
        }

		public static bool IsValidResponse(TSIPPacket response)
		{
			bool result = false;
			if (response.GetID() == 0x8f && response.GetSubID() == 0xa6 && response.GetPageID() == 0x26)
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
