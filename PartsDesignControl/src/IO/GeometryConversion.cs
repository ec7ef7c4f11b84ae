using System.Drawing;

namespace PartsDesignControl.IO;

/// <summary>
/// Centralized geometry conversion utilities for various export formats.
/// Handles arc to bezier conversion (for SVG/PostScript), bulge to bezier conversion (for DXF),
/// and related geometric primitives.
/// </summary>
public static class GeometryConversion {
  /// <summary>
  /// Shared numeric constants. EPSILON and TWO_PI are declared, but the methods below use the
  /// literals 1e-6 and 2 * Math.PI directly.
  /// </summary>
  private const double DEG2RAD = Math.PI / 180.0;
  private const double RAD2DEG = 180.0 / Math.PI;
  private const double EPSILON = 1e-6;
  private const double TWO_PI = 2 * Math.PI;

  /// <summary>
  /// Converts an arc into cubic bezier curves.
  /// Based on the standard algorithm: approximate each arc segment (≤90°) with a cubic bezier.
  /// Formula reference: standard conic curve approximation
  /// </summary>
  public static List<(PointF Start, PointF Control1, PointF Control2, PointF End)> ArcToBezier(
      float cx, float cy, float radius, float startAngleDeg, float endAngleDeg, bool ccw = true) {
    // Every failure path returns this empty list rather than null, so callers only need to check
    // Count.
    var beziers = new List<(PointF, PointF, PointF, PointF)>();
    if (radius <= 0 || float.IsNaN(radius) || float.IsInfinity(radius))
      return beziers;
    if (float.IsNaN(cx) || float.IsInfinity(cx) || float.IsNaN(cy) || float.IsInfinity(cy))
      return beziers;
    if (float.IsNaN(startAngleDeg) || float.IsInfinity(startAngleDeg) || float.IsNaN(endAngleDeg) || float.IsInfinity(endAngleDeg))
      return beziers;

    // Angles are converted to radians once. Everything below works in radians, and only the public
    // parameters are in degrees.
    double startAngleRad = startAngleDeg * DEG2RAD;
    double endAngleRad = endAngleDeg * DEG2RAD;

    double sweepAngle;
    // With ccw the sweep is measured from start to end in the positive angle direction and folded
    // into (0, 2π]. For example, start 350° and end 10° gives a sweep of 20°, not -340°.
    if (ccw) {
      sweepAngle = endAngleRad - startAngleRad;
      while (sweepAngle < 0) sweepAngle += 2 * Math.PI;
      // Equal start and end angles mean a full circle. CircleToBezier's 0 to 360 lands here as a
      // sweep of exactly 2π and yields four segments.
      if (sweepAngle < 1e-6) sweepAngle = 2 * Math.PI; // Full circle
    } else {
      // CW: sweep goes backwards
      sweepAngle = startAngleRad - endAngleRad;
      while (sweepAngle < 0) sweepAngle += 2 * Math.PI;
      if (sweepAngle < 1e-6) sweepAngle = 2 * Math.PI; // Full circle
      // The sweep is negated only after the folding. ArcSegmentToBezier then walks the angle
      // downwards and gets a negative handle length.
      sweepAngle = -sweepAngle; // Negative sweep for CW direction
    }

    // Break the arc into segments, each ≤90°
    if (Math.Abs(sweepAngle) < 1e-6) return beziers;

    // The sweep is at most 2π here, so the count runs from 1 to 4. For example, 270° gives ceil(3)
    // = 3 segments of 90° each.
    int segmentCount = (int)Math.Ceiling(Math.Abs(sweepAngle) / (Math.PI / 2.0));
    if (segmentCount < 1) segmentCount = 1;
    if (segmentCount > 16) segmentCount = 16; // Safety limit

    // The sweep is split equally and keeps its sign, so every segment has the same handle length.
    double segmentSweep = sweepAngle / segmentCount;

    double currentAngle = startAngleRad;
    for (int i = 0; i < segmentCount; i++) {
      double segmentEndAngle = currentAngle + segmentSweep;
      // Each segment starts at the previous segment's end angle, so consecutive beziers share
      // endpoints up to float rounding.
      var bez = ArcSegmentToBezier(cx, cy, radius, currentAngle, segmentSweep);
      beziers.Add(bez);
      currentAngle = segmentEndAngle;
    }

    return beziers;
  }

  /// <summary>
  /// Converts a single arc segment (≤90°) to a cubic bezier.
  /// </summary>
  private static (PointF Start, PointF Control1, PointF Control2, PointF End) ArcSegmentToBezier(
      double cx, double cy, double radius, double startAngle, double sweepAngle) {
    // Standard conic approximation: handle = (4/3) * tan(sweepAngle/4)
    double handle = (4.0 / 3.0) * Math.Tan(sweepAngle / 4.0);

    // handle = (4/3)·tan(sweep/4). For a 90° segment, tan(π/8) ≈ 0.4142, so handle ≈ 0.5523 times
    // the radius. A negative sweep gives a negative handle, which flips both control points along
    // the direction of travel.
    double startCos = Math.Cos(startAngle);
    double startSin = Math.Sin(startAngle);
    double endAngle = startAngle + sweepAngle;
    double endCos = Math.Cos(endAngle);
    double endSin = Math.Sin(endAngle);

    // Start and end points
    double startX = cx + radius * startCos;
    double startY = cy + radius * startSin;
    double endX = cx + radius * endCos;
    double endY = cy + radius * endSin;

    // Control point 1: perpendicular to start radius (counter-clockwise 90°) from start point
    double control1X = startX - handle * radius * startSin;
    // (-sin, cos) is the derivative of (cos, sin). Control1 therefore lies on the start tangent,
    // at handle·radius from the start point.
    double control1Y = startY + handle * radius * startCos;

    // Control point 2: clockwise 90° from end radius, from end point
    double control2X = endX + handle * radius * endSin;
    // Control2 steps backwards along the end tangent from the end point, so the curve arrives at
    // the end point tangent to the circle.
    double control2Y = endY - handle * radius * endCos;

    return (
        new PointF((float)startX, (float)startY),
        new PointF((float)control1X, (float)control1Y),
        new PointF((float)control2X, (float)control2Y),
        new PointF((float)endX, (float)endY)
    );
  }

  /// <summary>
  /// Converts a circle to cubic bezier curves (4 segments at 90° each).
  /// </summary>
  public static List<(PointF Start, PointF Control1, PointF Control2, PointF End)> CircleToBezier(
      float cx, float cy, float radius) {
    // A start of 0 and an end of 360 differ by exactly 2π, which produces four quarter-circle
    // beziers starting at angle 0.
    return ArcToBezier(cx, cy, radius, 0, 360, ccw: true);
  }

  /// <summary>
  /// Converts a DXF bulge factor (polyline segment) to bezier curve(s).
  /// Bulge = tan(θ/4), where θ is the arc angle in radians.
  /// </summary>
  public static (PointF Control1, PointF Control2)? BulgeToBezier(
      PointF startPt, PointF endPt, float bulge) {
    // Math.Abs(NaN) < 1e-6 is false, so NaN falls through to the next check instead of being read
    // as a straight line.
    if (Math.Abs(bulge) < 1e-6)
      return null; // No bulge, straight line

    if (float.IsNaN(bulge) || float.IsInfinity(bulge))
      return null;

    // Calculate arc parameters
    double dx = endPt.X - startPt.X;
    double dy = endPt.Y - startPt.Y;
    // Coincident endpoints are rejected before any division by the chord length.
    double segmentLength = Math.Sqrt(dx * dx + dy * dy);

    if (segmentLength < 1e-6)
      return null; // Degenerate segment

    // Arc radius and center calculation
    double arcAngle = 4 * Math.Abs(Math.Atan(bulge)) / 2.0; // θ/2 in radians
    // |bulge|·chord/2 is the sagitta, the height of the arc above the chord midpoint. The arcAngle
    // line above holds θ/2, with θ = 4·atan(|bulge|).
    double halfChord = Math.Abs(bulge) * segmentLength / 2.0;
    // Example: bulge 1 gives θ = π, so arcAngle = π/2, radius = chord/2 and sagitta = chord/2. The
    // center height then becomes 0 and the center sits on the chord midpoint.
    double radius = segmentLength / (2.0 * Math.Sin(arcAngle));

    // Mid-point and perpendicular direction
    double midX = (startPt.X + endPt.X) / 2.0;
    double midY = (startPt.Y + endPt.Y) / 2.0;

    double segmentDirX = dx / segmentLength;
    double segmentDirY = dy / segmentLength;

    // Perpendicular to the chord
    double perpX = -segmentDirY;
    double perpY = segmentDirX;

    // Height from chord to arc center
    double centerHeight = radius - halfChord;

    // Determine arc center (sign depends on bulge direction)
    double sign = bulge > 0 ? 1.0 : -1.0;
    // (perpX, perpY) is the chord direction turned +90°. For |bulge| > 1 the center height is
    // negative, which moves the center to the far side of the chord.
    double centerX = midX + sign * centerHeight * perpX;
    double centerY = midY + sign * centerHeight * perpY;

    // Calculate angles for start and end
    double startAngle = Math.Atan2(startPt.Y - centerY, startPt.X - centerX);
    // Start and end angles are measured from the computed center. ArcToBezier then recomputes the
    // sweep from these angles and the direction flag.
    double endAngle = Math.Atan2(endPt.Y - centerY, endPt.X - centerX);

    // Convert bulge direction to ccw/cw
    bool ccw = bulge > 0;

    // Convert to bezier segments
    float startAngleDeg = (float)(startAngle * RAD2DEG);
    float endAngleDeg = (float)(endAngle * RAD2DEG);

    // |bulge| up to about 0.4142 (θ ≤ 90°) yields a single segment. A bulge of 1 already yields
    // two segments.
    var segments = ArcToBezier((float)centerX, (float)centerY, (float)radius,
                               startAngleDeg, endAngleDeg, ccw);

    if (segments.Count == 0)
      return null;

    // For a single segment, return control points
    if (segments.Count == 1) {
      // Only the two inner control points are returned. The caller keeps its own start and end
      // points.
      var seg = segments[0];
      return (seg.Control1, seg.Control2);
    }

    // For multiple segments, return first and last segment control points as a simplification
    return (segments[0].Control1, segments[segments.Count - 1].Control2);
  }

  /// <summary>
  /// Converts a DXF bulge to multiple bezier segments (for complex arcs).
  /// Returns the list of bezier segments reconstructing the arc.
  /// </summary>
  public static List<(PointF Start, PointF Control1, PointF Control2, PointF End)> BulgeToMultiBezier(
      PointF startPt, PointF endPt, float bulge) {
    // This repeats BulgeToBezier's center computation but returns every segment, with start and
    // end points included.
    var result = new List<(PointF Start, PointF Control1, PointF Control2, PointF End)>();

    if (Math.Abs(bulge) < 1e-6 || float.IsNaN(bulge) || float.IsInfinity(bulge))
      return result;

    double dx = endPt.X - startPt.X;
    double dy = endPt.Y - startPt.Y;
    double segmentLength = Math.Sqrt(dx * dx + dy * dy);

    if (segmentLength < 1e-6)
      return result;

    double arcAngle = 4 * Math.Abs(Math.Atan(bulge)) / 2.0;
    double halfChord = Math.Abs(bulge) * segmentLength / 2.0;
    double radius = segmentLength / (2.0 * Math.Sin(arcAngle));

    double midX = (startPt.X + endPt.X) / 2.0;
    double midY = (startPt.Y + endPt.Y) / 2.0;

    double segmentDirX = dx / segmentLength;
    double segmentDirY = dy / segmentLength;
    double perpX = -segmentDirY;
    double perpY = segmentDirX;

    double centerHeight = radius - halfChord;
    double sign = bulge > 0 ? 1.0 : -1.0;
    double centerX = midX + sign * centerHeight * perpX;
    double centerY = midY + sign * centerHeight * perpY;

    double startAngle = Math.Atan2(startPt.Y - centerY, startPt.X - centerX);
    double endAngle = Math.Atan2(endPt.Y - centerY, endPt.X - centerX);
    bool ccw = bulge > 0;

    // An empty list means a zero, NaN or infinite bulge, or coincident endpoints.
    return ArcToBezier((float)centerX, (float)centerY, (float)radius,
                       (float)(startAngle * RAD2DEG), (float)(endAngle * RAD2DEG), ccw);
  }

  /// <summary>
  /// Converts an ellipse (center, major axis vector, and affine ratio) to cubic bezier segments.
  /// Handles rotation via the SVG transform matrix approach.
  /// </summary>
  public static List<(PointF Start, PointF Control1, PointF Control2, PointF End)> EllipseToBezier(
      float cx, float cy, float majorX, float majorY, float ratio,
      float startParam, float endParam) {
    // ratio is minor/major. Example: major axis (10, 0) with ratio 0.5 gives semi-axes 10 and 5
    // and a rotation of 0.
    var beziers = new List<(PointF, PointF, PointF, PointF)>();

    // Guard against NaN ratio or negative ratio
    if (float.IsNaN(ratio) || float.IsInfinity(ratio) || ratio <= 0)
      return beziers;

    // Calculate major axis length and angle
    double majorLength = Math.Sqrt(majorX * majorX + majorY * majorY);
    if (majorLength < 1e-6)
      return beziers;

    // Guard against NaN/Infinity in center coordinates
    if (float.IsNaN(cx) || float.IsInfinity(cx) || float.IsNaN(cy) || float.IsInfinity(cy))
      return beziers;

    // Minor axis length (relative to major = 1.0)
    double minorLength = majorLength * ratio;

    // Rotation angle (angle of major axis from positive X)
    double rotation = Math.Atan2(majorY, majorX);

    // Parameter range (normalize wrapping)
    double t0 = startParam;
    double t1 = endParam;

    // The range always runs in increasing parameter direction. A negative difference is wrapped by
    // adding 2π, and a zero difference means the full ellipse.
    double paramRange = t1 - t0;
    if (paramRange < 1e-6 && paramRange > -1e-6)
      paramRange = 2 * Math.PI; // Full ellipse

    while (paramRange < 0) paramRange += 2 * Math.PI; // Handle wrap-around

    // Break into segments by parameter (roughly 90° angular segments)
    int segmentCount = (int)Math.Ceiling(paramRange / (Math.PI / 2.0));
    if (segmentCount < 1) segmentCount = 1;
    // The cap only matters for ranges above 8π, because no upper wrapping is done. Beyond that,
    // each segment covers more than a quarter turn.
    if (segmentCount > 16) segmentCount = 16;

    double segmentParamSweep = paramRange / segmentCount;

    double currentParam = t0;
    for (int i = 0; i < segmentCount; i++) {
      double segmentEndParam = currentParam + segmentParamSweep;
      var bez = EllipseSegmentToBezier(cx, cy, majorLength, minorLength, rotation,
                                       currentParam, segmentParamSweep);
      beziers.Add(bez);
      currentParam = segmentEndParam;
    }

    return beziers;
  }

  /// <summary>
  /// Converts an ellipse segment to a cubic bezier (with rotation).
  /// Parametric formula: point = ellipse_point(param) rotated and offset.
  /// Tangent: derivative with respect to param, then apply rotation.
  /// </summary>
  private static (PointF Start, PointF Control1, PointF Control2, PointF End) EllipseSegmentToBezier(
      double cx, double cy, double a, double b, double rotation,
      double startParam, double paramSweep) {
    // Approximate end point param
    double endParam = startParam + paramSweep;
    // The same (4/3)·tan(sweep/4) handle as the circle case works here. The ellipse is an affine
    // image of the unit circle, and the tangents below are scaled by that same map.
    double controlHandle = (4.0 / 3.0) * Math.Tan(paramSweep / 4.0);

    double cosRot = Math.Cos(rotation);
    double sinRot = Math.Sin(rotation);

    // Helper to compute point on rotated ellipse
    PointF GetEllipsePoint(double param) {
      double cosParam = Math.Cos(param);
      double sinParam = Math.Sin(param);
      double ex = a * cosParam;
      double ey = b * sinParam;
      double x = cx + ex * cosRot - ey * sinRot;
      double y = cy + ex * sinRot + ey * cosRot;
      return new PointF((float)x, (float)y);
    }

    // Helper to compute tangent on rotated ellipse (derivative of point w.r.t. param)
    (double X, double Y) GetEllipseTangent(double param) {
      double cosParam = Math.Cos(param);
      double sinParam = Math.Sin(param);
      // The tangent is the derivative with respect to the parameter, not a unit vector.
      // Multiplying it by the handle gives the control-point offset directly.
      double dex = -a * sinParam;
      double dey = b * cosParam;
      double tx = dex * cosRot - dey * sinRot;
      double ty = dex * sinRot + dey * cosRot;
      return (tx, ty);
    }

    PointF start = GetEllipsePoint(startParam);
    PointF end = GetEllipsePoint(endParam);
    // Control points are built in double precision from the tangents. Only the endpoints pass
    // through the float PointF rounding.
    var (tangentStartX, tangentStartY) = GetEllipseTangent(startParam);
    var (tangentEndX, tangentEndY) = GetEllipseTangent(endParam);

    // Control points: along tangent direction at each endpoint
    // CP1 = start + handle * tangentStart
    PointF control1 = new PointF(
      (float)(start.X + controlHandle * tangentStartX),
      (float)(start.Y + controlHandle * tangentStartY)
    );

    // CP2 = end - handle * tangentEnd (negative for backward direction at end)
    PointF control2 = new PointF(
      (float)(end.X - controlHandle * tangentEndX),
      (float)(end.Y - controlHandle * tangentEndY)
    );

    return (start, control1, control2, end);
  }

  /// <summary>
  /// Converts a PostScript arc or arcto to bezier curves (same as ArcToBezier but adapter for PS coordinates).
  /// PostScript arcs use 'arc' (counterclockwise) and 'arcn' (clockwise).
  /// </summary>
  public static List<(PointF Start, PointF Control1, PointF Control2, PointF End)> PostScriptArcToBezier(
      float cx, float cy, float radius, float startAngleDeg, float endAngleDeg, bool ccw) {
    return ArcToBezier(cx, cy, radius, startAngleDeg, endAngleDeg, ccw);
  }

  /// <summary>
  /// Converts a tangent arc (defined by current point and two tangent points) to bezier.
  /// Used for PostScript 'arct' command.
  /// </summary>
  public static (List<(PointF Start, PointF Control1, PointF Control2, PointF End)> Beziers, PointF P1, PointF P2)
      TangentArcToBezier(PointF currentPt, PointF pt1, PointF pt2, float radius) {
    // On every degenerate input the result is an empty list, with pt1 returned as both tangent
    // points.
    var result = new List<(PointF Start, PointF Control1, PointF Control2, PointF End)>();

    if (radius <= 0 || float.IsNaN(radius) || float.IsInfinity(radius))
      return (result, pt1, pt1);

    // Direction vectors
    double v1x = currentPt.X - pt1.X;
    // v1 points from the corner pt1 back toward the current point, and v2 points from pt1 toward
    // pt2.
    double v1y = currentPt.Y - pt1.Y;
    double v2x = pt2.X - pt1.X;
    double v2y = pt2.Y - pt1.Y;

    double len1 = Math.Sqrt(v1x * v1x + v1y * v1y);
    double len2 = Math.Sqrt(v2x * v2x + v2y * v2y);

    if (len1 < 1e-6 || len2 < 1e-6)
      return (result, pt1, pt1);

    // Normalize
    v1x /= len1;
    v1y /= len1;
    v2x /= len2;
    v2y /= len2;

    // Dot product
    double dot = v1x * v2x + v1y * v2y;

    // Clamp dot product to [-1, 1] to avoid NaN from floating-point errors
    dot = System.Math.Max(-1.0, System.Math.Min(1.0, dot));

    // angle is the corner angle at pt1, in [0, π].
    double angle = Math.Acos(dot);

    // Collinear directions (angle 0 or π) have no finite tangent circle.
    if (Math.Abs(angle) < 1e-6 || Math.Abs(angle - Math.PI) < 1e-6)
      return (result, pt1, pt1); // Degenerate

    // Tangent points
    double halfAngle = angle / 2.0;
    // This is the distance from the corner to each tangent point. Example: a right angle with
    // radius 1 gives half = 45° and dist = 1.
    double dist = radius / Math.Tan(halfAngle);

    PointF tangentPt1 = new PointF(
      (float)(pt1.X + v1x * dist),
      (float)(pt1.Y + v1y * dist)
    );

    PointF tangentPt2 = new PointF(
      (float)(pt1.X + v2x * dist),
      (float)(pt1.Y + v2y * dist)
    );

    // Center of arc
    double centerDirX = v1x + v2x;
    // The sum of the two unit directions points along the bisector, where the center lies.
    double centerDirY = v1y + v2y;
    double centerDirLen = Math.Sqrt(centerDirX * centerDirX + centerDirY * centerDirY);

    if (centerDirLen < 1e-6)
      return (result, pt1, pt1);

    centerDirX /= centerDirLen;
    centerDirY /= centerDirLen;

    // The center lies on the bisector at radius/sin(half) from the corner. For the right-angle
    // example with radius 1 this is √2.
    double distToCenter = radius / Math.Sin(halfAngle);
    double centerX = pt1.X + centerDirX * distToCenter;
    double centerY = pt1.Y + centerDirY * distToCenter;

    // Start and end angles (convert to degrees)
    float startAngleDeg = (float)(Math.Atan2(tangentPt1.Y - centerY, tangentPt1.X - centerX) * RAD2DEG);
    float endAngleDeg = (float)(Math.Atan2(tangentPt2.Y - centerY, tangentPt2.X - centerX) * RAD2DEG);

    // Determine direction based on cross product
    bool ccw = (v1x * v2y - v1y * v2x) < 0;

    // The sign of the cross product of v1 and v2 picks the sweep direction. That direction decides
    // whether ArcToBezier takes the short arc between the tangent points.
    var beziers = ArcToBezier(
        (float)centerX, (float)centerY, radius,
        startAngleDeg, endAngleDeg, ccw);

    return (beziers, tangentPt1, tangentPt2);
  }
}
