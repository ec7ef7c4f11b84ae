namespace DAP.ViewModels
{
    /// <summary>
    /// Pages within the Diagnose top navigation tab.
    /// </summary>
    public enum DiagnosticPage
    {
        /// <summary>Intelligence-driven guided repair flow</summary>
        QuickFix,
        /// <summary>Printer connection and GPP mode status</summary>
        PrinterStatus,
        /// <summary>Transport layer status (SPL wrapper, REST API)</summary>
        Transport,
        /// <summary>Spooler print jobs (auto-refresh)</summary>
        PrintQueue,
        /// <summary>Drivers and ports management</summary>
        DriversAndPorts,
        /// <summary>Spooler and monitor service states</summary>
        Services,
        /// <summary>Windows Event Log (filtered to PARTNER)</summary>
        EventLog,
        /// <summary>Filtered live application log (renamed from DAP Logs)</summary>
        LiveLog,
        /// <summary>Mimaki printer test and debug</summary>
        Mimaki
    }
}
