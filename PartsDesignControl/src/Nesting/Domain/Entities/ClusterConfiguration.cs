using PartsDesignControl.Nesting.Domain.Enums;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// How the engine combines the members of a cluster.
    /// </summary>
    public class ClusterConfiguration
    {
        /// <summary>
        /// The members keep the places the user gave them in the group.
        /// </summary>
        public NestingClusterType ClusterType { get; set; } = NestingClusterType.UserDefined;
    }
}
