/*
 * Keeps a Hashtable, keyed by group, of an entity taken from that group and the entity that later
 * replaced it. AddEntry records the original entity with no replacement yet. UpdateEntry finds the
 * entry whose original or latest entity matches and stores the new one.
 */
using System.Collections;

namespace PartsDesignControl.Operation.VariableGeometry
{
    /// <summary>
    /// Maps an entity (if child of a group) currently selected in the world to it's original group parent
    /// </summary>
    public class EntityGroupMap
    {
        private struct EntityToGroupEntry {
            public Entity originalEntity;
            public Entity currentEntity;
            public Group originalContainingGroup;
        }
        
        private Hashtable mMapping;
        
        

        public EntityGroupMap()
        {
            mMapping = new Hashtable();
        }

        public void AddEntry(Entity current, Group containingGroup)
        {
            EntityToGroupEntry entry;
            entry = new EntityToGroupEntry();
            entry.originalEntity = current;
            entry.currentEntity = null;
            entry.originalContainingGroup = containingGroup;
            // Hashtable.Add throws on a key that is already present, so each group can be added
            // only once.
            mMapping.Add(containingGroup, entry);
        }


        public void UpdateEntry(Entity current, Entity newEntry)
        {
            // The entries are structs, so changing the loop copy does not change the table; the
            // change is written back by key further down.
            ArrayList tempArray = new ArrayList(mMapping.Values);
            for (int i = 0; i < mMapping.Values.Count; i++)
            {
                EntityToGroupEntry entry = (EntityToGroupEntry)tempArray[i];
                // Matching on either the original or the latest entity lets repeated replacements
                // follow a chain, for example A to B, then B to C; only the first match is
                // updated.
                if (current == entry.originalEntity || current == entry.currentEntity)
                {
                    entry.currentEntity = newEntry;
                    mMapping[entry.originalContainingGroup] = entry;
                    break;
                }
            }
        }
    }
}
