using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl
{
    /// <summary>An item that stands at one point (a control handle) and moves as a whole.</summary>
    public abstract class SinglePointDrawingItem : DrawingItem, ITransformable
    {
        public abstract PointF GetCenterPosition();

        /// <summary>
        /// t is FlipTransform when m mirrors, as Selection.Transform decides from the determinant.
        /// </summary>
        public abstract void Transform(Matrix m, TransformType t);
    }
}
