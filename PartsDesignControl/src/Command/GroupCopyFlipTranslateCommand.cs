using System.Drawing;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Adds mirrored copies of the selected items: mirrored about the vertical line through the
    /// centre of another item, or mirrored in place (when asked) and moved by an offset. Undo
    /// takes the copies out.
    /// </summary>
    public class GroupCopyFlipTranslateCommand : ICommand
    {
        private Drawing mWorld;
        private Selection mCopies;

        public GroupCopyFlipTranslateCommand(DrawingSettings settings, Drawing world, Selection s, DrawingItem about)
        {
            mWorld = world;
            // Copies are made at construction; each Execute adds the same copies.
            mCopies = s.CopyAll(settings);
            RectangleF r = about.GetBoundingRectangle(true);
            // The axis is the vertical line through the centre of the about item; no offset is
            // applied.
            Mirror(r.Left + r.Width / 2, 0, 0);
        }

        public GroupCopyFlipTranslateCommand(DrawingSettings settings, Drawing world, Selection s, float dx, float dy, bool flip)
        {
            mWorld = world;
            mCopies = s.CopyAll(settings);
            if (flip)
            {
                // The axis is the copies' own centre, so they are mirrored in place before the
                // offset.
                Mirror(mCopies.GetCenterPoint().X, dx, dy);
            }
            else
            {
                mCopies.Translate(dx, dy);
            }
        }

        public void Execute()
        {
            mCopies.AddToDrawing(mWorld);
        }

        public void Unexecute()
        {
            mCopies.RemoveFromDrawing(mWorld);
        }

        public string GetDescription()
        {
            return "Copy, Flip And Translate";
        }

        /// <summary>Mirrors the copies about the vertical line x = <paramref name="axis"/>, then moves them by (dx, dy).</summary>
        private void Mirror(float axis, float dx, float dy)
        {
            using (Matrix m = new Matrix())
            {
                // Matrix calls prepend, so the mirror applies first and the offset last. With axis
                // 10, x 12 and dx 5: 12 becomes 8, then 13.
                m.Translate(dx, dy);
                m.Translate(axis, 0);
                m.Scale(-1, 1);
                m.Translate(-axis, 0);
                mCopies.Transform(m);
            }
        }
    }
}
