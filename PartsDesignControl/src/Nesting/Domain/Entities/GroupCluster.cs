using System.Collections.Generic;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// A group of the drawing nested as one unit: its members keep their places in the group.
    /// The cluster is known to the engine by its id; its members by ids of their own range.
    /// </summary>
    public class GroupCluster
    {
        /// <summary>
        /// Member ids start here: the member ids of cluster n are n * ClusterChildIdBase + 1, + 2, ...
        /// </summary>
        public const int ClusterChildIdBase = 1000000;

        /// <summary>
        /// Makes the cluster of <paramref name="group"/>, with a part for each entity in it.
        /// </summary>
        /// <param name="clusterId">Id of the cluster, from 1 up to 2000 (member ids stay within int).</param>
        /// <param name="group">The drawing's group.</param>
        public GroupCluster(int clusterId, Group group)
        {
            // The cluster id is also its name and the base of its member ids (see
            // ClusterChildIdBase).
            ClusterId = clusterId;
            Group = group;
            foreach (DrawingItem member in group.GetEditables())
            {
                // Items of the group that are not entities are skipped and get no id.
                if (member is Entity entity)
                {
                    // Parts.Count counts only entities already added, so ids have no gaps: in
                    // cluster 3 the third entity gets 3 * 1000000 + 2 + 1 = 3000003.
                    int childId = clusterId * ClusterChildIdBase + Parts.Count + 1;
                    Parts.Add(new PartQuantity { PartName = childId.ToString(), Entity = entity });
                }
            }
        }

        /// <summary>
        /// Whether a nested part id names a member of a cluster rather than a part or a cluster.
        /// </summary>
        /// <param name="id">The id a placement reports.</param>
        public static bool IsClusterChild(int id)
        {
            // Every cluster id from 1 up gives member ids of 1000001 or more, so single part and
            // cluster names must stay below 1000000.
            return id >= ClusterChildIdBase;
        }

        public int ClusterId { get; }

        /// <summary>
        /// The name NestLib knows the cluster by.
        /// </summary>
        public string ClusterName => ClusterId.ToString();

        public Group Group { get; }

        /// <summary>
        /// The group's entities.
        /// </summary>
        public List<PartQuantity> Parts { get; } = new List<PartQuantity>();
    }
}
