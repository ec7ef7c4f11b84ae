namespace PartsDesignControl.Command
{
    /// <summary>Closes each selected open entity, joining its last vertex back to its first. Undo reopens them.</summary>
    public class CloseSelectedEntityCommand : AbstractEntityReplacementCommand
    {
        public CloseSelectedEntityCommand(Drawing world, DrawingSettings settings, Selection s)
            : base(world, settings, s)
        {
        }

        public override string GetDescription()
        {
            return "Close Entity";
        }

        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            // With fewer than two vertices, or an entity already closed, it returns null, so the
            // entity is left as it is and nothing is recorded.
            if (existing.VertexCount < 2 || existing.IsClosed())
                return null;
            // Works on a clone, so undo can put the untouched original back.
            Entity closed = (Entity)existing.Clone(settings);
            closed.Normalize();
            closed.Loop();
            return closed;
        }
    }
}
