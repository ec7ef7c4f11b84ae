namespace DAP.ViewModels
{
    /// <summary>
    /// Top-level navigation tabs in the DAP shell.
    /// Maps to the 4-tab structure: Status, Actions, Queue, Advanced.
    /// </summary>
    public enum TopNavTab
    {
        /// <summary>Tab 1 — flat dashboard: printer identity, queue, metrics, run-box toggles, DAP failures</summary>
        Status,
        /// <summary>Tab 2 — print actions: Print, Clear Queue, Force Cleanup</summary>
        Actions,
        /// <summary>Tab 3 — print queue: stuck job management</summary>
        Queue,
        /// <summary>Tab 4 — Quick Fix wizard, Diagnostics, Tools, Advanced (health score front and center)</summary>
        Advanced
    }
}
