using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace PartsDesignControl.Command
{
    /// <summary>
    /// Moves every entity's outline from its artwork placement back to its entity placement; the
    /// placements themselves stay. Undo moves it to the artwork placement again.
    /// </summary>
    public class MoveToEntityPositionCommand : ICommand
    {
        private Drawing mWorld;
        private List<(Entity Entity, Matrix Move)> mMoves;

        public MoveToEntityPositionCommand(Drawing world)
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
                            mMoves.Add((e, MoveToArtworkPositionCommand.PlacementMove(e.ArtworkPosition, e.ArtworkVector, e.EntityPosition, e.EntityVector)));
            }
            foreach (var (e, m) in mMoves)
                MoveToArtworkPositionCommand.MoveOutline(e, m);
        }

        public void Unexecute()
        {
            foreach (var (e, m) in mMoves)
            {
                using (Matrix back = m.Clone())
                {
                    back.Invert();
                    MoveToArtworkPositionCommand.MoveOutline(e, back);
                }
            }
        }

        public string GetDescription()
        {
            return "Move To Entity Position";
        }
    }
}
