/*
 * Execute walks every drawing item's editables, records each entity's artwork position and vector,
 * and then copies the entity position and vector over them; Unexecute writes the recorded pairs
 * back. The record is rebuilt on each Execute, so a redo takes a fresh snapshot of the artwork
 * values as they stand at that moment.
 */
using System.Collections.Generic;
using System.Drawing;

namespace PartsDesignControl.Command
{
    /// <summary>Makes where the entities now stand their artwork placement; undo gives back the old artwork placements.</summary>
    public class CommandMarkArtworkPosition : ICommand
    {
        private Drawing mWorld;
        private List<(Entity Entity, PointF Position, PointF Vector)> mOld;

        public CommandMarkArtworkPosition(Drawing world)
        {
            mWorld = world;
        }

        public void Execute()
        {
            mOld = new List<(Entity, PointF, PointF)>();
            foreach (DrawingItem item in mWorld)
            {
                foreach (DrawingItem di in item.GetEditables())
                {
                    // Editables that are not entities are neither recorded nor changed.
                    if (!(di is Entity e))
                        continue;
                    mOld.Add((e, e.ArtworkPosition, e.ArtworkVector));
                    e.ArtworkPosition = e.EntityPosition;
                    e.ArtworkVector = e.EntityVector;
                }
            }
        }

        public void Unexecute()
        {
            foreach (var (e, position, vector) in mOld)
            {
                e.ArtworkPosition = position;
                e.ArtworkVector = vector;
            }
        }

        public string GetDescription()
        {
            return "Mark Artwork Position";
        }
    }
}
