/*
 * Wraps an Entity for a selection; the entity is the single transformable point, so a move goes
 * through Entity.Transform, which moves every vertex and, by layout mode, the position frames.
 */
using System.Collections;

namespace PartsDesignControl
{
    /// <summary>A whole entity in a selection; its vertices move with it.</summary>
    public class EntitySelectionItem : SelectionItem
    {
        private Entity mEntity;

        public EntitySelectionItem(Entity e)
        {
            mEntity = e;
        }

        public override DrawingItem GetItem()
        {
            return mEntity;
        }

        public override ICollection GetTransformablePoints()
        {
            return new ITransformable[] { mEntity };
        }

        public override bool IsEntity()
        {
            return true;
        }
    }
}
