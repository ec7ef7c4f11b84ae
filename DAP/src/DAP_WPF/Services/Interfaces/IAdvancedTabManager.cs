/*
 * Extends DAP.Services.ITabManager with string-keyed lookups returning TabInfo, queries and
 * activation for floating tab windows, and updates to a tab's save flag, given either by tab id or
 * by drawing form.
 */
using System;
using System.Collections.Generic;
using DAP_WPF.Services.Models;

namespace DAP_WPF.Services.Interfaces
{
    /// <summary>
    /// Tab manager with tab details, floating window and save status support.
    /// </summary>
    public interface IAdvancedTabManager : DAP.Services.ITabManager
    {
        TabInfo GetTabInfo(string tabId);

        TabInfo GetActiveTabInfo();

        IEnumerable<TabInfo> GetAllTabs();

        bool IsTabFloating(string tabId);

        IntPtr GetTabWindowHandle(string tabId);

        void UpdateTabSaveStatus(string tabId, bool needsSaving);

        void UpdateDrawingFormSaveStatus(DAP.DrawingForm drawingForm, bool needsSaving);

        bool ActivateFloatingWindow(string tabId);

        bool CloseAllFloatingWindows();
    }
}
