/*
 * Deletes a snapshot of a selection and can undo the deletion. The constructor clones the
 * selection, collects the selected vertices, records the group each selected entity belongs to,
 * and then empties the caller's selection. Execute removes grouped entities from their group, and
 * drops the group from the drawing once it is empty. It removes all other entities and groupings
 * from the drawing, then hands the vertices to a DeleteVertexCommand that it keeps. Unexecute
 * first restores the emptied groups, then the entities and groupings, and last undoes the vertex
 * deletion.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PartsDesignControl.Command
{
    public class DeleteSelectionCommand : ICommand
    {
        private Drawing mWorld;
        private DrawingSettings mSettings;
        private Selection mSelection;
        private NestedCommandCommand mNestedCommand;
        /// <summary>
        /// Vertices are not removed one by one; the whole list goes to a single
        /// DeleteVertexCommand.
        /// </summary>
        private ArrayList mDeleteVertex;
        /// <summary>
        /// Set by Execute and used by Unexecute; null until Execute has run with vertices.
        /// </summary>
        private ICommand mDeleteVertexCommand;


        // Remember each deleted entity's original group (if any)
        private readonly Dictionary<Entity, Group> mEntityToGroup;
        // Empty Groups removed from the drawing by this delete operation
        private readonly List<Group> mRemovedEmptyGroups = new List<Group>();


        /// <summary>
        /// Constructor for DeleteSelectionCommand
        /// </summary>
        /// <param name="d">The drawing</param>
        /// <param name="ds">Drawing settings</param>
        /// <param name="s">The selection to delete</param>
        public DeleteSelectionCommand(Drawing d, DrawingSettings ds, Selection s)
        {
            mWorld = d;
            mSettings = ds;
            // The clone keeps the items after RemoveAll below empties the live selection.
            mSelection = s.Clone();
            mDeleteVertex = new ArrayList();
            mEntityToGroup = new Dictionary<Entity, Group>();
            foreach (SelectionItem item in s)
            {
                if (item.IsVertex())
                {
                    mDeleteVertex.Add((Vertex)item.GetItem());
                }
                else if (item.IsEntity())
                {
                    Entity entity = (Entity)item.GetItem();
                    // The group is looked up now, while the entity is still a member, because
                    // Execute takes it out.
                    Group group = GroupHelper.GetGroupContainingEntity(d, entity);
                    if (group != null)
                        mEntityToGroup[entity] = group;
                }
            }
            // Empties the caller's selection at construction, before Execute runs.
            s.RemoveAll(true);
        }


        /// <summary>
        /// Constructor for DeleteSelectionCommand with nested command
        /// </summary>
        /// <param name="d">The drawing</param>
        /// <param name="ds">Drawing settings</param>
        /// <param name="s">The selection to delete</param>
        /// <param name="currentNestedCommand">Current nested parent command</param>
        public DeleteSelectionCommand(Drawing d, DrawingSettings ds, Selection s, NestedCommandCommand currentNestedCommand)
        {
            // Same as the other constructor, except it also stores the nested command passed in.
            mWorld = d;
            mSettings = ds;
            mSelection = s.Clone();
            mNestedCommand = currentNestedCommand;
            mDeleteVertex = new ArrayList();
            mEntityToGroup = new Dictionary<Entity, Group>();
            foreach (SelectionItem item in s)
            {
                if (item.IsVertex())
                {
                    mDeleteVertex.Add((Vertex)item.GetItem());
                }
                else if (item.IsEntity())
                {
                    Entity entity = (Entity)item.GetItem();
                    Group group = GroupHelper.GetGroupContainingEntity(d, entity);
                    if (group != null)
                        mEntityToGroup[entity] = group;
                }
            }
            s.RemoveAll(true);
        }

        /// <summary>
        /// Method to execute the command
        /// </summary>
        public void Execute()
        {
            mSettings.GetColorizer()?.RemoveFromSelection(mSelection);
            // Reset so that running Execute again after Unexecute does not list the same groups
            // twice.
            mRemovedEmptyGroups.Clear();

            foreach (SelectionItem item in mSelection)
            {
                if (item.IsEntity())
                {
                    Entity entity = (Entity)item.GetItem();
                    if (mEntityToGroup.TryGetValue(entity, out Group group))
                    {
                        group.Remove(entity.GetSelectionItem());
                        mWorld.RemoveEditable(entity);

                        // If the group is now empty, also remove it from the drawing
                        if (group.GetSelection().Count() == 0 && !mRemovedEmptyGroups.Contains(group))
                        {
                            mWorld.Remove(group);
                            mWorld.RemoveEditable(group);
                            mRemovedEmptyGroups.Add(group);
                        }
                    }
                    else
                    {
                        mWorld.Remove(entity);
                    }
                }
                else if (item.IsGrouping())
                {
                    // A grouping is removed whole, with its members.
                    mWorld.Remove(item.GetItem());
                }
            }
            // The vertex command is built at Execute time, after the entities above are gone, so
            // each Execute makes a new one.
            if (mDeleteVertex.Count > 0)
            {
                ICommand c = new DeleteVertexCommand(mWorld, mSettings, mDeleteVertex);
                mDeleteVertexCommand = c;
                c.Execute();
            }
        }



        /// <summary>
        /// Method to unexecute the command
        /// </summary>
        public void Unexecute()
        {
            // Groups come back first so the group.Add calls below target groups that are in the
            // drawing again.
            foreach (Group group in mRemovedEmptyGroups)
            {
                mWorld.Add(group);
                mWorld.AddEditables(group);
            }
            foreach (SelectionItem item in mSelection)
            {
                if (item.IsEntity())
                {
                    Entity entity = (Entity)item.GetItem();
                    if (mEntityToGroup.TryGetValue(entity, out Group group))
                    {
                        group.Add(entity.GetSelectionItem());
                        mWorld.AddEditables(entity);
                    }
                    else
                    {
                        mWorld.Add(entity);
                    }
                }
                else if (item.IsGrouping())
                {
                    mWorld.Add(item.GetItem());
                }
            }

            if (mDeleteVertex.Count > 0)
            {
                // The null-conditional covers Unexecute being called before Execute created the
                // vertex command.
                mDeleteVertexCommand?.Unexecute();
            }
        }

        /// <summary>
        /// Method to get description
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            return "Delete Selection";
        }
    }
}
