namespace DAP.Feature
{
    /// <summary>
    /// A feature of the program as the debug panel describes it: the command it runs, its category and description.
    /// </summary>
    public interface IFeature
    {
        string CommandName { get; }

        string Category { get; }

        string Description { get; }

        /// <summary>
        /// Free text for the debug panel, which shows a default for null.
        /// </summary>
        string GetDebugInfo();
    }
}
