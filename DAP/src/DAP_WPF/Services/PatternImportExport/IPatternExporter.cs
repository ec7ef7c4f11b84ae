using System;
using System.Threading.Tasks;

namespace DAP_WPF.Services.PatternImportExport
{
    /// <summary>
    /// Interface for pattern exporters in the DAP system
    /// </summary>
    public interface IPatternExporter
    {
        /// <summary>
        /// File extensions this exporter supports (e.g., ".dxf", ".pat")
        /// </summary>
        string[] SupportedExtensions { get; }

        /// <summary>
        /// Display name for the exporter (e.g., "AutoCAD DXF", "Solidworks Pattern")
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Description of what this exporter does
        /// </summary>
        string Description { get; }

        /// <summary>
        /// File filter for save dialogs (e.g., "DXF Files (*.dxf)|*.dxf")
        /// </summary>
        string FileFilter { get; }

        /// <summary>
        /// Check if this exporter can export the given drawing
        /// </summary>
        /// <param name="drawingForm">Drawing to potentially export</param>
        /// <returns>True if this exporter can handle this drawing</returns>
        bool CanExport(DAP.DrawingForm drawingForm);

        /// <summary>
        /// Export the drawing to a file
        /// </summary>
        /// <param name="drawingForm">Drawing to export</param>
        /// <param name="filePath">Path to save the file</param>
        /// <param name="options">Export options</param>
        /// <param name="progressCallback">Optional progress callback</param>
        /// <returns>True if export successful</returns>
        Task<bool> ExportAsync(DAP.DrawingForm drawingForm, string filePath, ExportOptions options = null, Action<double, string> progressCallback = null);

        /// <summary>
        /// Get default export options for this format
        /// </summary>
        /// <returns>Default options</returns>
        ExportOptions GetDefaultOptions();

        /// <summary>
        /// Preview what will be exported (optional feature)
        /// </summary>
        /// <param name="drawingForm">Drawing to preview</param>
        /// <param name="options">Export options</param>
        /// <returns>Preview information</returns>
        Task<ExportPreview> PreviewAsync(DAP.DrawingForm drawingForm, ExportOptions options = null);
    }
}
