using System.Collections.Generic;

namespace PartsDesignControl.MathLib;

/// <summary>
/// An open chain of points, in order, that approximates a curve.
/// </summary>
public class Polyline : List<PointD>
{
}
