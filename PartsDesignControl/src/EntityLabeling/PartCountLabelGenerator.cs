/*
 * Labels an entity "count/total" from the low six bits of AppVal2 and from AppVal3; for example,
 * 0x43 and 5 give "3/5". A zero in either gives an empty string.
 */
namespace PartsDesignControl.EntityLabeling;

public class PartCountLabelGenerator : EntityLabelGenerator
{
	private string mDelim;

	public PartCountLabelGenerator(string eol)
	{
		this.mDelim = eol;
	}

	public string getString(Entity e, DrawingSettings d)
	{
		string text = (e.AppVal2 & 0x3Fu) + "/" + e.AppVal3;
		if ((e.AppVal2 & 0x3Fu) != 0 && e.AppVal3 != 0)
		{
			return text + this.mDelim;
		}
		return "";
	}
}
