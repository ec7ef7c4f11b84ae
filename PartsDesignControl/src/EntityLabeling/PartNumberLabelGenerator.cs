/*
 * Decodes a part number, with bits 6–8 of AppVal2 choosing the format; formats other than 0 and 1
 * give an empty string.
 */
namespace PartsDesignControl.EntityLabeling;

public class PartNumberLabelGenerator : EntityLabelGenerator
{
	private string mDelim;

	public PartNumberLabelGenerator(string eol)
	{
		this.mDelim = eol;
	}

	public string getString(Entity e, DrawingSettings d)
	{
		string text = "";
		uint format = (e.AppVal2 >> 6) & 7;
		if (format == 0)
		{
			uint appVal = e.AppVal1;
			// Format 0 holds a 17-bit number at bit 11, a 10-bit suffix index at bit 1 and a dash
			// flag at bit 0; (123<<11)|(2<<1)|1 reads "123B-1".
			uint partNumber = (appVal >> 11) & 0x1FFFF;
			uint suffixIndex = (appVal >> 1) & 0x3FF;
			uint dashFlag = appVal & 1;
			string suffix = "";
			// Indexes 1–26 give A–Z, and larger ones give two letters, so 27 is "AA" and 53 is
			// "BA".
			if (suffixIndex > 26)
			{
				uint firstLetterIndex = (suffixIndex - 1) / 26;
				uint secondLetter = ((suffixIndex - 1) % 26 + 65);
				char c = (char)firstLetterIndex;
				c = (char)(c + 64);
				suffix = c.ToString() + (char)secondLetter;
			}
			else if (suffixIndex > 0)
			{
				suffix = ((char)(suffixIndex - 1 + 65)).ToString() ?? "";
			}
			text = partNumber + suffix;
			if (dashFlag == 1)
			{
				text += "-1";
			}
			if (partNumber != 0)
			{
				text += this.mDelim;
			}
			else
			{
				text = "";
			}
		}
		else if (format == 1)
		{
			ulong high = (e.AppVal2 >> 9) & 0x7FFFFF;
			ulong low = e.AppVal1;
			// Format 1 puts 23 bits of AppVal2 above the 32 bits of AppVal1; high 1 and low 5 give
			// 4294967301.
			ulong combined = (high << 32) | low;
			text = combined + this.mDelim;
		}
		return text;
	}
}
