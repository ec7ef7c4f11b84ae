/*
 * Computes one Matrix per Entity on the first Execute, taking each Entity found among every
 * drawing item's editables, and applies it to that entity's vertices. Later Executes reuse the
 * stored matrices, and Unexecute applies each one's inverse. The direction flag set by the
 * constructor only swaps which placement is the source and which is the target, so the
 * entity-position subclass shares all of this logic.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using PartsDesignControl.Operation.Artwork;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Moves every entity's outline from its entity placement (EntityPosition/EntityVector) to its
    /// artwork placement (ArtworkPosition/ArtworkVector), or back when made for the entity placement; the
    /// placements themselves stay. Undo moves it back.
    /// </summary>
    public class MoveToArtworkPositionCommand : ICommand
    {
        private Drawing mWorld;
        private List<(Entity Entity, Matrix Move)> mMoves;
        private readonly bool mToArtwork;

        public MoveToArtworkPositionCommand(Drawing world) : this(world, true)
        {
        }

        protected MoveToArtworkPositionCommand(Drawing world, bool toArtwork)
        {
            mWorld = world;
            mToArtwork = toArtwork;
        }

        public void Execute()
        {
            // The matrices are built only once, so a redo moves by the same amount even though the
            // vertices have moved since; entities added to the drawing after the first Execute are
            // not included.
            if (mMoves == null)
            {
                mMoves = new List<(Entity, Matrix)>();
                foreach (DrawingItem item in mWorld)
                    foreach (DrawingItem di in item.GetEditables())
                        if (di is Entity e)
                            mMoves.Add((e, mToArtwork
                                ? PlacementMove(e.EntityPosition, e.EntityVector, e.ArtworkPosition, e.ArtworkVector)
                                : PlacementMove(e.ArtworkPosition, e.ArtworkVector, e.EntityPosition, e.EntityVector)));
            }
            foreach (var (e, m) in mMoves)
                MoveOutline(e, m);
        }

        public void Unexecute()
        {
            foreach (var (e, m) in mMoves)
            {
                // A clone is inverted so that the stored matrix stays unchanged for a later redo.
                using (Matrix back = m.Clone())
                {
                    back.Invert();
                    MoveOutline(e, back);
                }
            }
        }

        public string GetDescription()
        {
            return mToArtwork ? "Move To Artwork Position" : "Move To Entity Position";
        }

        /// <summary>The move that takes the placement (fromPosition, fromVector) onto (toPosition, toVector).</summary>
        private static Matrix PlacementMove(System.Drawing.PointF fromPosition, System.Drawing.PointF fromVector, System.Drawing.PointF toPosition, System.Drawing.PointF toVector)
        {
            ArtworkDeltaCalculator delta = new ArtworkDeltaCalculator(fromPosition, fromVector, toPosition, toVector);
            delta.Calculate();
            Matrix m = new Matrix();
            // RotateAt turns about the target position; Translate is prepended by default, so
            // points are shifted by the calculator's translation before the rotation is applied.
            m.RotateAt(delta.RotationAngle, toPosition);
            m.Translate(delta.Translation.X, delta.Translation.Y);
            return m;
        }

        private static void MoveOutline(Entity e, Matrix m)
        {
            foreach (Vertex v in e.myVerticies)
                v.Transform(m, TransformType.StandardTransform);
        }
    }
}
