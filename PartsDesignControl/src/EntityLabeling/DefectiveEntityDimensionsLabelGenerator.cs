/*
 * Gives a width-and-height label in inches, rounded to two places, for entities whose AppByte3 low
 * two bits and AppVal1 are both zero; other entities get an empty string.
 */
using System;
using System.Drawing;

namespace PartsDesignControl.EntityLabeling;

public class DefectiveEntityDimensionsLabelGenerator : EntityLabelGenerator
{
	private float CENTIMETERS = (float)2.54;

	private string mDelim;

	public DefectiveEntityDimensionsLabelGenerator(string eol)
	{
		this.mDelim = eol;
	}

	public string getString(Entity e, DrawingSettings d)
	{
		if ((e.AppByte3 & 3) == 0 && e.AppVal1 == 0)
		{
			RectangleF boundingRectangle = e.GetBoundingRectangle(false);
			return "(w=" + Math.Round(boundingRectangle.Width, 2) + "in.,h=" + Math.Round(boundingRectangle.Height, 2) + "in.)";
		}
		return "";
	}
}
