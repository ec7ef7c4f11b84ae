namespace PartsDesignControl.Command
{
    /// <summary>
    /// Opens a closed entity at one vertex: the vertex becomes two at the same place, the outline
    /// ending at one and starting from the other. Undo closes it again.
    /// </summary>
    public class OpenEntityCommand : AbstractEntityReplacementCommand
    {
        private int mIndex;

        public OpenEntityCommand(Drawing world, DrawingSettings settings, Entity e, Vertex v)
            : base(world, settings, SelfAttachEntityCommand.SingleEntity(e))
        {
            // The position is taken when the command is built, so later edits to the entity do not
            // change which vertex opens.
            mIndex = e.GetVertexPhysicalPosition(v);
        }

        public override string GetDescription()
        {
            return "Open Entity";
        }

        protected override Entity ProcessEntity(Entity existing, DrawingSettings settings)
        {
            // A negative position or an entity that is already open gives null, and the entity is
            // not replaced.
            if (mIndex < 0 || !existing.IsClosed())
                return null;
            Entity opened = (Entity)existing.Clone(settings);
            Vertex start = opened.GetVertexAtPosition(mIndex);
            // The new vertex takes over the incoming curve of the original vertex. The original
            // then keeps only its outgoing side, so the outline ends at the new vertex and
            // restarts at the old one.
            Vertex end = new Vertex(opened, start.Position);
            end.IngressType = start.IngressType;
            end.IngressControlPoint.Position = start.IngressControlPoint.Position;
            start.IngressType = VertexType.None;
            // Inserting at the original position puts the new end vertex just before the start
            // vertex in the list.
            opened.myVerticies.InsertAndPreserve(mIndex, end);
            opened.Normalize();
            return opened;
        }
    }
}
