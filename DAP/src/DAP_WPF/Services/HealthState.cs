namespace DAP_WPF.Services
{
    /// <summary>
    /// Overall health state for a diagnostic check.
    /// Used by the System Info panel to show worst-state banners.
    /// </summary>
    public enum HealthState
    {
        /// <summary>Everything passed — no action needed.</summary>
        Good,

        /// <summary>Non-blocking issue — could affect reliability, doesn't prevent printing.</summary>
        Warning,

        /// <summary>Blocking failure — printing is likely to fail until resolved.</summary>
        Error,

        /// <summary>Check hasn't been run yet.</summary>
        Unknown
    }
}
