using System.Drawing;

namespace PartsDesignControl.MathLib;

/// <summary>
/// A shape that intersection tests first compare by its bounding box.
/// </summary>
public abstract class Intersectable
{
	/// <summary>
	/// A shape whose box does not overlap another's cannot meet it, so the box test comes first.
	/// </summary>
	public abstract RectangleF GetBoundingBox();
}
