using System.Collections.Generic;
using System.Drawing.Drawing2D;
using PartsDesignControl.Operation.Artwork;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Moves every entity's outline from its entity placement (EntityPosition/EntityVector) to its
    /// artwork placement (ArtworkPosition/ArtworkVector); the placements themselves stay. Undo moves it back.
    /// </summary>
    public class MoveToArtworkPositionCommand : ICommand
    {
        private Drawing mWorld;
        private List<(Entity Entity, Matrix Move)> mMoves;

        public MoveToArtworkPositionCommand(Drawing world)
        {
            mWorld = world;
        }

        public void Execute()
        {
            if (mMoves == null)
            {
                mMoves = new List<(Entity, Matrix)>();
                foreach (DrawingItem item in mWorld)
                    foreach (DrawingItem di in item.GetEditables())
                        if (di is Entity e)
                            mMoves.Add((e, PlacementMove(e.EntityPosition, e.EntityVector, e.ArtworkPosition, e.ArtworkVector)));
            }
            foreach (var (e, m) in mMoves)
                MoveOutline(e, m);
        }

        public void Unexecute()
        {
            foreach (var (e, m) in mMoves)
            {
                using (Matrix back = m.Clone())
                {
                    back.Invert();
                    MoveOutline(e, back);
                }
            }
        }

        public string GetDescription()
        {
            return "Move To Artwork Position";
        }

        /// <summary>The move that takes the placement (fromPosition, fromVector) onto (toPosition, toVector).</summary>
        internal static Matrix PlacementMove(System.Drawing.PointF fromPosition, System.Drawing.PointF fromVector, System.Drawing.PointF toPosition, System.Drawing.PointF toVector)
        {
            ArtworkDeltaCalculator delta = new ArtworkDeltaCalculator(fromPosition, fromVector, toPosition, toVector);
            delta.Calculate();
            Matrix m = new Matrix();
            m.RotateAt(delta.RotationAngle, toPosition);
            m.Translate(delta.Translation.X, delta.Translation.Y);
            return m;
        }

        internal static void MoveOutline(Entity e, Matrix m)
        {
            foreach (Vertex v in e.myVerticies)
                v.Transform(m, TransformType.StandardTransform);
        }
    }
}
