/*
 * Labels an entity with an order number packed into its app bytes, decoded only for format 0 in
 * the low two bits of AppByte3.
 */
namespace PartsDesignControl.EntityLabeling;

public class OrderIdLabelGenerator : EntityLabelGenerator
{
	private string mDelim;

	public OrderIdLabelGenerator(string eol)
	{
		this.mDelim = eol;
	}

	public string getString(Entity e, DrawingSettings d)
	{
		string text = "";
		int format = e.AppByte3 & 3;
		uint orderId = 0u;
		if (format == 0)
		{
			// Example: bytes 1, 2 and 0x0C give 16384 + 128 + 3 = 16515.
			orderId = (uint)((e.AppByte1 << 14) | (e.AppByte2 << 6) | ((e.AppByte3 & 0xFC) >> 2));
			text = orderId.ToString();
		}
		if (orderId != 0)
		{
			return text + this.mDelim;
		}
		return "";
	}
}
