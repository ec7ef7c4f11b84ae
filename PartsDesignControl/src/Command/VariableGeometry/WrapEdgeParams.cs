namespace PartsDesignControl.Command.VariableGeometry
{
    /// <summary>
    /// Tunable parameters for the wrap-edge algorithm.
    /// </summary>
    public sealed class WrapEdgeParams
    {
        /// <summary>
        /// Distance the wrap extends past the last clicked vertex on each side. Default 0.125.
        /// </summary>
        public float Extension { get; init; } = 0.125f;

        /// <summary>
        /// Default fillet radius for the wrap's corners. Default 0.03125.
        /// </summary>
        public float FilletRadius { get; init; } = 0.03125f;

        /// <summary>
        /// Direction of the wrap: <see langword="false"/> (default) wraps outward,
        /// <see langword="true"/> wraps inward.
        /// </summary>
        public bool Inward { get; init; } = false;

        /// <summary>
        /// Outward-specific fillet radius. When set, overrides <see cref="FilletRadius"/>
        /// in <see cref="EffectiveOuterRadius"/>.
        /// </summary>
        public float? FilletRadiusOuter { get; init; }

        /// <summary>
        /// Inward-specific fillet radius. When set, overrides <see cref="FilletRadius"/>
        /// in <see cref="EffectiveInnerRadius"/>.
        /// </summary>
        public float? FilletRadiusInner { get; init; }

        /// <summary>Resolved outward radius — falls back to <see cref="FilletRadius"/> when unset.</summary>
        public float EffectiveOuterRadius => FilletRadiusOuter ?? FilletRadius;

        /// <summary>Resolved inward radius — falls back to <see cref="FilletRadius"/> when unset.</summary>
        public float EffectiveInnerRadius => FilletRadiusInner ?? FilletRadius;
    }
}
