/*
 * Deletes vertices from their entities. The constructor clones each affected parent entity once
 * and deletes the matching vertices from the clone, and Execute swaps the originals for the
 * clones. mEntityMap maps each original to its clone, and mEntityGroupMapping maps both the
 * original and the clone to the group that held the original, or to null. After the deletions,
 * designer mode with forceKeepClosed false opens each closed clone at the gap. Otherwise every
 * clone with at least two vertices that is not closed is looped. Execute leaves out clones that
 * lost all their vertices.
 */
using System;
using System.Collections;

namespace PartsDesignControl.Command
{
    public class DeleteVertexCommand : ICommand
    {
        private Hashtable mEntityMap;
        private Hashtable mEntityGroupMapping;
        private DrawingSettings mSettings;
        private Drawing mWorld;

        /// <summary>
        /// Constructor for the DeleteVertexCommand class
        /// </summary>
        /// <param name="world">The drawing</param>
        /// <param name="settings">User settings</param>
        /// <param name="removeVerticies">Arraylist of vertices to remove</param>
        public DeleteVertexCommand(Drawing world, DrawingSettings settings, ArrayList removeVerticies)
            : this(world, settings, removeVerticies, true)
        {
        }

        /// <summary>
        /// Constructor for the DeleteVertexCommand class
        /// </summary>
        /// <param name="world">The drawing</param>
        /// <param name="settings">User settings</param>
        /// <param name="removeVerticies">Arraylist of vertices to remove</param>
        /// <param name="forceKeepClosed">should entities be kept closed after the vertices are removed</param>
        public DeleteVertexCommand(Drawing world, DrawingSettings settings, ArrayList removeVerticies, bool forceKeepClosed)
        {
            mSettings = settings;
            mEntityMap = new Hashtable();
            mEntityGroupMapping = new Hashtable();

            // Keys are clone vertices and values are their clone entity; listing the same vertex
            // twice just overwrites one key.
            Hashtable deleteTable = new Hashtable();
            // Holds the position of the first vertex listed for each clone, in input order rather
            // than the smallest position, and marks where a closed clone is opened.
            System.Collections.Generic.Dictionary<Entity, int> smallestIndexPerEntity = new System.Collections.Generic.Dictionary<Entity, int>();
            foreach (Vertex v in removeVerticies)
            {
                Entity newEntity = null;

                // Vertices with no parent entity are skipped.
                Entity origEntity = v.GetParentEntity();
                if (origEntity != null)
                {
                    if (mEntityMap.Contains(origEntity))
                    {
                        newEntity = (Entity)mEntityMap[origEntity];
                    }
                    else
                    {
                        // The group is looked up on the original and stored under both keys, so
                        // Execute and Unexecute can find it from either entity.
                        mEntityGroupMapping[origEntity] = GroupHelper.GetGroupContainingEntity(world, origEntity);
                        newEntity = (Entity)origEntity.Clone(settings);
                        mEntityGroupMapping[newEntity] = GroupHelper.GetGroupContainingEntity(world, origEntity);
                        mEntityMap[origEntity] = newEntity;
                    }


                    // The vertex's position in the original picks its counterpart in the clone;
                    // positions out of the clone's range are skipped.
                    int physPos = origEntity.GetVertexPhysicalPosition(v);
                    if (physPos >= 0 && physPos < newEntity.VertexCount)
                    {
                        if (!smallestIndexPerEntity.ContainsKey(newEntity))
                            smallestIndexPerEntity[newEntity] = physPos;

                        deleteTable[newEntity.GetVertexAtPosition(physPos)] = newEntity;
                    }
                }
            }

            int count = 0;
            int totalCount = deleteTable.Keys.Count;
            foreach (Vertex vertex in deleteTable.Keys)
            {
                // Only the first and last deletions ask for normalizing; with 5 vertices the
                // counts 0 and 4 do and 1 to 3 do not, and a single vertex has count 0 and
                // normalizes. Hashtable key order is unspecified, so which vertices those are is
                // arbitrary.
                bool normalizeOnce = (count == 0 || count == totalCount - 1);

                Entity entity = (Entity)(deleteTable[vertex]);
                // Deletion goes by vertex object rather than index, so earlier deletions do not
                // shift the later targets.
                entity.DeleteVertex(vertex, normalizeOnce);
                count++;
            }

            // The three-argument constructor passes true, so this opening branch runs only when
            // false is passed explicitly.
            if (settings.IsDrawingMode(DrawingModes.IsDesigner) && !forceKeepClosed)
            {
                foreach (Entity ent in mEntityMap.Values)
                {
                    // Open the closed entity at the gap left by the first
                    // deleted vertex.
                    if (ent.VertexCount >= 2 && ent.IsClosed() && smallestIndexPerEntity.TryGetValue(ent, out int deletedIdx))
                    {
                        // If the deleted vertex was the last one, its index is now past the end
                        // and wraps to 0; deleting position 4 of 5 leaves 4 vertices, so
                        // deletedIdx becomes 0 and prevIdx becomes 3.
                        if (deletedIdx >= ent.VertexCount)
                            deletedIdx = 0;

                        // For a deletion in the middle, such as position 2 of 5, deletedIdx 2 is
                        // now the old vertex 3 and prevIdx 1 is the old vertex 1, so the cut falls
                        // exactly at the gap.
                        int prevIdx = deletedIdx - 1;
                        if (prevIdx < 0)
                            prevIdx = ent.VertexCount - 1;

                        ent.GetVertexAtPosition(prevIdx).EgressType = VertexType.None;
                        ent.GetVertexAtPosition(deletedIdx).IngressType = VertexType.None;
                        ent.Normalize();
                    }
                }
            }else
            {
                // Runs outside designer mode, or whenever forceKeepClosed is true: clones left
                // open with at least two vertices are closed again.
                foreach (Entity ent in mEntityMap.Values)
                {
                    if (ent.VertexCount >= 2 && !ent.IsClosed())
                    {
                        ent.Loop();
                    }
                }                
            }


            mWorld = world;
        }

        /// <summary>
        /// Methot to execute the operation
        /// </summary>
        public void Execute()
        {
            // Originals are taken out first, each from its group or, when standalone, from the
            // drawing.
            foreach (Entity origEnt in mEntityMap.Keys)
            {
                if (mEntityGroupMapping[origEnt] != null)
                {
                    ((Group)mEntityGroupMapping[origEnt]).Remove(origEnt.GetSelectionItem());
                }
                else
                {
                    mWorld.Remove(origEnt);
                }
            }

            foreach (Entity newEntity in mEntityMap.Values)
            {
                // A clone whose vertices were all deleted is not added, so the entity disappears
                // entirely.
                if (newEntity.VertexCount > 0)
                {
                    if (mEntityGroupMapping[newEntity] != null)
                    {
                        ((Group)mEntityGroupMapping[newEntity]).Add(newEntity.GetSelectionItem());
                        // The group is registered as an editable again once it holds the clone.
                        mWorld.AddEditables((Group)mEntityGroupMapping[newEntity]);
                    }
                    else
                    {
                        mWorld.Add(newEntity);
                        mWorld.AddEditables(newEntity);
                    }
                }
            }
        }

        /// <summary>
        /// Method to undo the operation
        /// </summary>
        public void Unexecute()
        {
            foreach (Entity origEnt in mEntityMap.Keys)
            {
                if (mEntityGroupMapping[origEnt] != null)
                {
                    // The original is removed from the drawing list if present, so after undo it
                    // lives only inside its group.
                    if (mWorld.DrawingItemsList.Contains(origEnt)) mWorld.Remove(origEnt);
                    ((Group)mEntityGroupMapping[origEnt]).Add(origEnt.GetSelectionItem());
                    mWorld.AddEditables((Group)mEntityGroupMapping[origEnt]);
                }
                else
                {
                    // A standalone original is re-added only when no group holds it now, so it
                    // does not exist both standalone and grouped.
                    if (GroupHelper.GetGroupContainingEntity(mWorld, origEnt) == null)
                    {
                        mWorld.Add(origEnt);
                        mWorld.AddEditables(origEnt);
                    }
                }
            }

            foreach (Entity newEntity in mEntityMap.Values)
            {
                if (mEntityGroupMapping[newEntity] != null)
                {
                    ((Group)mEntityGroupMapping[newEntity]).Remove(newEntity.GetSelectionItem());
                }
                else
                {
                    mWorld.Remove(newEntity);
                }
            }
        }

        /// <summary>
        /// Method to get the command descripton
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            return "Remove Vertex";
        }
    }
}
