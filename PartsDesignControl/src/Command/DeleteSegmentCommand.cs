/*
 * Deletes one segment of an entity. The constructor builds an edited clone, and Execute swaps that
 * clone in for the original. In designer mode the segment is cut by clearing the start vertex's
 * egress and the end vertex's ingress. When the entity is closed or the segment touches an open
 * end, vertices left with no connection are deleted; otherwise the clone is split, with part of
 * its vertices moved into a second entity. Outside designer mode both of the segment's vertices
 * are deleted, and a shape that was closed is looped again. The swap goes through the containing
 * group when there is one, else through the drawing's item and editable lists.
 */
using System;

namespace PartsDesignControl.Command
{
    public class DeleteSegmentCommand : ICommand
    {
        private Entity mEntityOrig;
        private Entity mEntityNew;
        /// <summary>
        /// Set only when the designer-mode split creates a second entity; null otherwise.
        /// </summary>
        private Entity mEntityTwo;
        private Drawing mWorld;
        private DrawingSettings mSettings;
        /// <summary>
        /// Group that held the original entity at construction, or null; it decides whether Execute
        /// and Unexecute work through the group or the drawing.
        /// </summary>
        private Group mGroup;

        /// <summary>
        /// Initializes a new instance of the DeleteSegmentCommand class.
        /// </summary>
        /// <param name="world">The drawing containing the entity.</param>
        /// <param name="settings">Drawing settings.</param>
        /// <param name="e">The segment to delete.</param>
        public DeleteSegmentCommand(Drawing world, DrawingSettings settings, EntitySegment e)
        {
            mEntityOrig = e.GetEntity();
            mWorld = world;
            mSettings = settings;
            mGroup = GroupHelper.GetGroupContainingEntity(world, e.GetEntity());

            mEntityNew = (Entity)e.GetEntity().Clone(settings);
            // The segment's vertex positions index into the clone, so every edit below touches the
            // copy and the original stays intact for undo.
            Vertex v1 = mEntityNew.GetVertexAtPosition(e.GetStartVertexPosition());
            Vertex v2 = mEntityNew.GetVertexAtPosition(e.GetEndVertexPosition());

            if (settings.IsDrawingMode(DrawingModes.IsDesigner))
            {
                // The cut can stay in one entity when the path is closed, or when the segment
                // starts at an open start or ends at an open end.
                if (mEntityNew.IsClosed() || v1.IngressType == VertexType.None || v2.EgressType == VertexType.None)
                {
                    v1.EgressType = VertexType.None;
                    v2.IngressType = VertexType.None;

                    // v1 is deleted only if its ingress was already None as well, i.e. it was the
                    // open start vertex; a cut at the first segment of an open path therefore
                    // removes that dangling vertex.
                    if (v1.EgressType == v1.IngressType && v1.IngressType == VertexType.None)
                    {
                        mEntityNew.DeleteVertex(v1);
                    }
                    if (v2.EgressType == v2.IngressType && v2.IngressType == VertexType.None)
                    {
                        mEntityNew.DeleteVertex(v2);
                    }
                    mEntityNew.Normalize();
                }
                else
                {
                    v1.EgressType = VertexType.None;
                    v2.IngressType = VertexType.None;

                    // Cutting a middle segment of an open path splits it: mEntityTwo gets the
                    // original's settings, and TransferVerticies with v1 as the split point moves
                    // part of the clone's vertices into it.
                    mEntityTwo = new Entity(settings);
                    mEntityOrig.CopySettingsToOtherEntity(mEntityTwo);
                    mEntityNew.TransferVerticies(mEntityTwo, v1);

                    mEntityTwo.Normalize();
                    mEntityNew.Normalize();
                }
            }
            else
            {
                // Closedness is read before the deletes, because removing vertices can change it.
                bool wasClosed = mEntityNew.IsClosed();
                mEntityNew.DeleteVertex(v1);
                mEntityNew.DeleteVertex(v2);
                mEntityNew.Normalize();

                // For a closed square, deleting one edge removes 2 of the 4 vertices; the 2 that
                // remain are looped again to close the shape, while fewer than 2 are left open.
                if (wasClosed && mEntityNew.VertexCount >= 2 && !mEntityNew.IsClosed())
                {
                    mEntityNew.Loop();
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the DeleteSegmentCommand class.
        /// </summary>
        /// <param name="world">The drawing containing the entity.</param>
        /// <param name="settings">Drawing settings.</param>
        /// <param name="obj">The entity to modify.</param>
        /// <param name="e">The segment to delete.</param>
        public DeleteSegmentCommand(Drawing world, DrawingSettings settings, Entity obj, EntitySegment e)
        {
            // Same steps as the other constructor, except the entity is given explicitly and the
            // segment's positions are applied to its clone.
            mEntityOrig = obj;
            mWorld = world;
            mSettings = settings;
            mGroup = GroupHelper.GetGroupContainingEntity(world, obj);


            mEntityNew = (Entity)obj.Clone(settings);
            Vertex v1 = mEntityNew.GetVertexAtPosition(e.GetStartVertexPosition());
            Vertex v2 = mEntityNew.GetVertexAtPosition(e.GetEndVertexPosition());

            if (settings.IsDrawingMode(DrawingModes.IsDesigner))
            {
                if (mEntityNew.IsClosed() || v1.IngressType == VertexType.None || v2.EgressType == VertexType.None)
                {
                    v1.EgressType = VertexType.None;
                    v2.IngressType = VertexType.None;

                    if (v1.EgressType == v1.IngressType && v1.IngressType == VertexType.None)
                    {
                        mEntityNew.DeleteVertex(v1);
                    }
                    if (v2.EgressType == v2.IngressType && v2.IngressType == VertexType.None)
                    {
                        mEntityNew.DeleteVertex(v2);
                    }
                    mEntityNew.Normalize();
                }
                else
                {
                    v1.EgressType = VertexType.None;
                    v2.IngressType = VertexType.None;

                    mEntityTwo = new Entity(settings);
                    mEntityOrig.CopySettingsToOtherEntity(mEntityTwo);
                    mEntityNew.TransferVerticies(mEntityTwo, v1);

                    mEntityTwo.Normalize();
                    mEntityNew.Normalize();
                }
            }
            else
            {
                bool wasClosed = mEntityNew.IsClosed();
                mEntityNew.DeleteVertex(v1);
                mEntityNew.DeleteVertex(v2);
                mEntityNew.Normalize();

                if (wasClosed && mEntityNew.VertexCount >= 2 && !mEntityNew.IsClosed())
                {
                    mEntityNew.Loop();
                }
            }
        }

        /// <summary>
        /// Executes the delete-segment command.
        /// </summary>
        public void Execute()
        {
            // The selection and its highlight are cleared first so nothing still points at the
            // original being swapped out.
            mSettings.GetColorizer()?.RemoveFromSelection(mWorld.GetSelection());
            mWorld.GetSelection().RemoveAll(true);
            if (mGroup != null)
            {
                mGroup.Remove(mEntityOrig.GetSelectionItem());
                mGroup.Add(mEntityNew.GetSelectionItem());
                // New entities take the group's Editable flag so they behave like the group's
                // other members.
                mEntityNew.Editable = mGroup.Editable;
                if (mEntityTwo != null)
                {
                    mGroup.Add(mEntityTwo.GetSelectionItem());
                    mEntityTwo.Editable = mGroup.Editable;
                }
            }
            else
            {
                // The original leaves both the item list and the editables list; the replacements
                // enter both.
                mWorld.Remove(mEntityOrig);
                mWorld.RemoveEditable(mEntityOrig);
                mWorld.Add(mEntityNew);
                mWorld.AddEditables(mEntityNew);
                if (mEntityTwo != null)
                {
                    mWorld.Add(mEntityTwo);
                    mWorld.AddEditables(mEntityTwo);
                }
            }
        }

        /// <summary>
        /// Undoes the delete-segment command.
        /// </summary>
        public void Unexecute()
        {
            if (mGroup != null)
            {
                mGroup.Remove(mEntityNew.GetSelectionItem());
                mWorld.RemoveEditable(mEntityNew);
                // The original is taken out of the drawing list if it is there, so after undo it
                // exists only as a group member.
                if (mWorld.DrawingItemsList.Contains(mEntityOrig)) mWorld.Remove(mEntityOrig);
                mGroup.Add(mEntityOrig.GetSelectionItem());
                mEntityOrig.Editable = mGroup.Editable;
                if (mEntityTwo != null)
                {
                    mGroup.Remove(mEntityTwo.GetSelectionItem());
                    mWorld.RemoveEditable(mEntityTwo);
                    // The split-off entity leaves the group and the editables.
                    mEntityTwo.Editable = mGroup.Editable;
                }
            }
            else
            {
                mWorld.Remove(mEntityNew);
                // The original is re-added to the drawing only when no group holds it now, so it
                // does not exist both standalone and grouped.
                if (GroupHelper.GetGroupContainingEntity(mWorld, mEntityOrig) == null)
                {
                    mWorld.Add(mEntityOrig);
                    mWorld.AddEditables(mEntityOrig);
                }
                if (mEntityTwo != null) mWorld.Remove(mEntityTwo);
            }
        }

        /// <summary>
        /// Returns no description.
        /// </summary>
        public string GetDescription()
        {
            return null;
        }
    }
}
