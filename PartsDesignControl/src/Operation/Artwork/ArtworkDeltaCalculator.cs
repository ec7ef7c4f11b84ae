namespace PartsDesignControl.Operation.Artwork;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// The move from one placement of an entity to another: each placement is a position and a vector
/// (the tip of the entity's direction arrow). Gives the translation between the positions and the
/// rotation (degrees, as Matrix.RotateAt takes it) between the directions.
/// </summary>
public class ArtworkDeltaCalculator
{
    private PointF mFromPosition;
    private PointF mFromVector;
    private PointF mToPosition;
    private PointF mToVector;
    private PointF mTranslation;
    private float mRotationAngle;

    public ArtworkDeltaCalculator (PointF fromPosition, PointF fromVector, PointF toPosition, PointF toVector)
    {
        mFromPosition = fromPosition;
        mFromVector = fromVector;
        mToPosition = toPosition;
        mToVector = toVector;
    }

    /// <summary>
    /// Translation, RotationAngle and TransformPoint read zero until this has run.
    /// </summary>
    public void Calculate ()
    {
        mTranslation = new PointF (mToPosition.X - mFromPosition.X, mToPosition.Y - mFromPosition.Y);
        // Each angle belongs to the vector from the position to its arrow tip. If the tip equals
        // the position, Atan2(0,0) gives 0.
        double fromAngle = Math.Atan2 (mFromVector.Y - mFromPosition.Y, mFromVector.X - mFromPosition.X);
        double toAngle = Math.Atan2 (mToVector.Y - mToPosition.Y, mToVector.X - mToPosition.X);
        // The difference is not normalised, so it lies between -360 and 360. Example: an arrow
        // along +X turned to one along +Y gives 90.
        mRotationAngle = (float)((toAngle - fromAngle) * 180.0 / Math.PI);
    }

    public PointF Translation => mTranslation;

    public float RotationAngle => mRotationAngle;

    /// <summary>
    /// Where a point of the first placement lands in the second: moved by the translation, then turned by
    /// the rotation about center (the second placement's position).
    /// </summary>
    public PointF TransformPoint (PointF center, PointF point)
    {
        using (Matrix m = new Matrix ())
        {
            m.RotateAt (mRotationAngle, center);
            // The translation is applied first, and the rotation then acts on the moved point.
            PointF[] points = { new PointF (point.X + mTranslation.X, point.Y + mTranslation.Y) };
            m.TransformPoints (points);
            return points [0];
        }
    }
}
