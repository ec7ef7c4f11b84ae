namespace PartsDesignControl.Command
{
    /// <summary>
    /// Closes an open entity whose two ends meet: the last vertex is merged into the first (at the
    /// first vertex's place, or at the last one's with atEnd). Undo gives back the open entity.
    /// </summary>
    public class SelfAttachEntityCommand : AbstractEntityReplacementCommand
    {
        private bool mAtEnd;

        public SelfAttachEntityCommand(Drawing world, DrawingSettings settings, Entity e, bool atEnd)
            : base(world, settings, SingleEntity(e), false)
        {
            mAtEnd = atEnd;
        }

        public override string GetDescription()
        {
            return "Close Entity";
        }

        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            // At least three vertices are needed; a shorter or already closed entity yields null.
            if (existing.VertexCount < 3 || existing.IsClosed())
                return null;
            // Works on a clone, so the entity passed in is not modified here.
            Entity closed = (Entity)existing.Clone(settings);
            closed.Normalize();
            Vertex first = closed.GetVertexAtPosition(0);
            Vertex last = closed.GetVertexAtPosition(closed.VertexCount - 1);
            // With atEnd the joined ends sit at the last vertex's place; otherwise they sit at the
            // first vertex's place.
            if (mAtEnd)
                first.Position = last.Position;
            first.IngressType = VertexType.None;
            last.EgressType = VertexType.None;
            closed.Close();
            return closed;
        }

        internal static Selection SingleEntity(Entity e)
        {
            Selection s = new Selection();
            s.Add(e.GetSelectionItem(), false);
            return s;
        }
    }
}
