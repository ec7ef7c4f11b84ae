/*
 * When coverage-label mode is on, builds the entity's label from the first available of: the group
 * label, a space and the looked-up coverage text; the fallback label; the group label alone; or an
 * empty string. Every non-empty result ends with the delimiter.
 */
namespace PartsDesignControl.EntityLabeling;

public class CoverageLabelGenerator : EntityLabelGenerator
{
	private string mDelim;

	public CoverageLabelGenerator(string eol)
	{
		this.mDelim = eol;
	}

	public string getString(Entity e, DrawingSettings d)
	{
		if (!d.IsDrawingMode(DrawingModes.DisplayCoverageLabels))
		{
			return "";
		}
		string entityGroupLabel = d.GetEntityGroupLabel(e);
		string text = d.LookupCoverage(e.CoverageId);
		if (!string.IsNullOrEmpty(text))
		{
			string prefix = ((entityGroupLabel != null) ? (entityGroupLabel + " ") : "");
			return prefix + text + this.mDelim;
		}
		string entityFallbackLabel = d.GetEntityFallbackLabel(e);
		if (entityFallbackLabel != null)
		{
			return entityFallbackLabel + this.mDelim;
		}
		if (entityGroupLabel != null)
		{
			return entityGroupLabel + this.mDelim;
		}
		return "";
	}
}
