namespace DAP.ViewModels
{
    /// <summary>
    /// Sub-tabs within the Advanced top navigation tab.
    /// </summary>
    public enum AdvancedSubTab
    {
        /// <summary>SPL Wrapper transport settings</summary>
        Transport,
        /// <summary>Spooler and monitor service states</summary>
        Services,
        /// <summary>Windows Event Log (filtered to PARTNER)</summary>
        WindowsEvents,
        /// <summary>Filtered application log viewer</summary>
        DapLogs,
        /// <summary>Mimaki printer test and debug</summary>
        Mimaki
    }
}
