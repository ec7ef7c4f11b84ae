/*
 * Wraps a read-only list of per-segment Line or Curve kinds with a count, index access and a curve
 * check; a null list becomes an empty one, so Count is 0 and HasAnyCurve is false.
 */
using System.Collections.Generic;

namespace PartsDesignControl.Command.VariableGeometry.WrapEdge
{
    /// <summary>
    /// Per-emitted-segment Line/Curve kinds of a span built by <see cref="WrapEdgePathBuilder.BuildSpan"/>.
    /// </summary>
    internal sealed class SpanSegmentMap
    {
        private readonly IReadOnlyList<SpanSegmentKind> _segments;

        public SpanSegmentMap(IReadOnlyList<SpanSegmentKind> segments)
        {
            _segments = segments ?? new List<SpanSegmentKind>(0);
        }

        public int Count
        {
            get { return _segments.Count; }
        }

        public SpanSegmentKind this[int i]
        {
            get { return _segments[i]; }
        }

        public bool HasAnyCurve
        {
            get
            {
                // A linear scan that stops at the first Curve entry; an empty map returns false.
                for (int i = 0; i < _segments.Count; i++)
                {
                    if (_segments[i] == SpanSegmentKind.Curve) return true;
                }
                return false;
            }
        }
    }
}
