/*
 * Pairs a curveable entity, fixed at construction, with a curve assigned afterwards and an X
 * extent that callers read and overwrite freely; nothing here derives the curve or the extent from
 * the entity.
 */
using PartsDesignControl.Tessellation;

namespace PartsDesignControl.Command.VariableGeometry.TrailingEdge
{
    /// <summary>
    /// Describes a curveable entity and its associated curve
    /// that is generated in a second operation.
    /// </summary>
    public class MasterCurveEntitySegment
    {
        Entity mCurveableEntity;
        Curve mCurvePiece;
        float mLeftMostX;
        float mRightMostX;

        public MasterCurveEntitySegment(Entity curveable)
        {
            mCurveableEntity = curveable;

            // The extent starts inverted, with left at 1000 above right at -1000, and stays that
            // way until both properties are set.
            mLeftMostX = 1000;
            mRightMostX = -1000;
        }

        public float LeftMostX
        {
            get { return mLeftMostX; }
            set { mLeftMostX = value; }
        }

        public float RightMostX
        {
            get { return mRightMostX; }
            set { mRightMostX = value; }
        }

        public Entity Entity
        {
            get { return mCurveableEntity; }
        }

        public Curve Curve
        {
            get { return mCurvePiece; }
            set { mCurvePiece = value; }
        }
    }
}
