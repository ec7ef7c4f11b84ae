/*
 * Mirrors a clone of the selection about the centre point taken when the command is made. Because
 * that centre stays fixed and a mirror is its own inverse, Execute and Unexecute run the same
 * Flip, and the second call puts the items back.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Command
{
    /// <summary>Mirrors a selection about the centre of its bounds; doing it again undoes it.</summary>
    public class FlipCommand : ICommand
    {
        public enum FlipType
        {
            FlipHorizontal,
            FlipVertical
        }

        private Drawing mWorld;
        private DrawingSettings mSettings;
        private Selection mSelection;
        private FlipType mType;
        private PointF mCenter;

        public FlipCommand(Drawing world, DrawingSettings settings, Selection s, FlipType t)
        {
            mWorld = world;
            mSettings = settings;
            mSelection = s.Clone();
            mType = t;
            mCenter = mSelection.GetCenterPoint();
        }

        public void Execute()
        {
            Flip();
        }

        public void Unexecute()
        {
            Flip();
        }

        public string GetDescription()
        {
            return mType == FlipType.FlipHorizontal ? "Flip Horizontal" : "Flip Vertical";
        }

        private void Flip()
        {
            using (Matrix m = new Matrix())
            {
                // The matrix maps a point p to centre + scale·(p − centre): the calls are
                // prepended, so points are moved to put the centre at the origin, scaled, then
                // moved back. Example: with centre x 50, x 20 goes to 80.
                m.Translate(mCenter.X, mCenter.Y);
                if (mType == FlipType.FlipHorizontal)
                    m.Scale(-1, 1);
                else
                    m.Scale(1, -1);
                m.Translate(-mCenter.X, -mCenter.Y);
                mSelection.Transform(m);
            }
            mSettings?.FireDrawingChanged();
        }
    }
}
