/*
 * Defines a fixed set of segment kinds, each one instance with a short value, a name and a curve
 * flag. Every constructor call registers its instance in sByValue, so FromInt maps a stored value
 * back to that same instance, and kinds can be compared by reference.
 */
using System;
using System.Collections.Generic;

namespace PartsDesignControl
{
    /// <summary>
    /// The kind of the segment on one side of a vertex. The values are the ones an XPL file stores:
    /// 0..2 plain, 3..6 marked curves, 7..8 marked lines, 9 a butt seam (a marked curve).
    /// </summary>
    public class VertexType
    {
        /// <summary>
        /// Must stay declared before the instances: static fields initialize in text order, and
        /// each constructor below writes into this dictionary.
        /// </summary>
        private static readonly Dictionary<short, VertexType> sByValue = new Dictionary<short, VertexType>();

        public static readonly VertexType None = new VertexType(0, "None", false);
        public static readonly VertexType Line = new VertexType(1, "Line", false);
        public static readonly VertexType Curve = new VertexType(2, "Curve", true);
        public static readonly VertexType CurveHood = new VertexType(3, "CurveHood", true);
        public static readonly VertexType CurveWrapOutward = new VertexType(4, "CurveWrapOutward", true);
        public static readonly VertexType CurveWrapInward = new VertexType(5, "CurveWrapInward", true);
        public static readonly VertexType PreWrappedCurvedEdge = new VertexType(6, "PreWrappedCurvedEdge", true);
        public static readonly VertexType LineOutward = new VertexType(7, "LineOutward", false);
        public static readonly VertexType LineInward = new VertexType(8, "LineInward", false);
        public static readonly VertexType ButtSeam = new VertexType(9, "ButtSeam", true);

        private readonly short mValue;
        private readonly string mName;
        /// <summary>
        /// True for values 2 to 6 and 9; VertexList's Attach uses it to decide whether a side's
        /// control point is registered.
        /// </summary>
        private readonly bool mIsCurve;

        private VertexType(short value, string name, bool isCurve)
        {
            mValue = value;
            mName = name;
            mIsCurve = isCurve;
            sByValue[value] = this;
        }

        public short Value => mValue;

        public bool IsCurve => mIsCurve;

        public static VertexType FromInt(short value)
        {
            // An unknown value, such as 10, throws instead of falling back to None.
            if (sByValue.TryGetValue(value, out VertexType t))
                return t;
            throw new ArgumentOutOfRangeException(nameof(value), value, "Unknown vertex type");
        }

        public override string ToString()
        {
            return mName;
        }
    }
}
