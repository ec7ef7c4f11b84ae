/*
 * Labels an entity with its coverage abbreviation and the delimiter, only while coverage-label
 * mode is off, the opposite condition to the full coverage label.
 */
namespace PartsDesignControl.EntityLabeling;

public class CoverageAbbreviationLabelGenerator : EntityLabelGenerator
{
	private string mDelim;

	public CoverageAbbreviationLabelGenerator(string eol)
	{
		this.mDelim = eol;
	}

	public string getString(Entity e, DrawingSettings d)
	{
		string text = "";
		if (!d.IsDrawingMode(DrawingModes.DisplayCoverageLabels) && d.GetCoverage(e.CoverageId) != null)
		{
			text = d.GetCoverage(e.CoverageId).CoverageAbrev;
		}
		if (text.Length != 0)
		{
			return text + this.mDelim;
		}
		return "";
	}
}
