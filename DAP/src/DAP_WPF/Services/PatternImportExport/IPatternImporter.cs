using System;
using System.Threading.Tasks;

namespace DAP_WPF.Services.PatternImportExport {
    /// <summary>
    /// Interface for pattern importers in the DAP system
    /// </summary>
    public interface IPatternImporter {
        /// <summary>
        /// File extensions this importer supports (e.g., ".dxf", ".pat", ".aam")
        /// </summary>
        string[] SupportedExtensions { get; }

        /// <summary>
        /// Display name for the importer (e.g., "AutoCAD DXF", "Silhouette Pattern")
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Description of what this importer does
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Check if this importer can handle the given file
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <returns>True if this importer can handle this file</returns>
        bool CanImport(string filePath);

        /// <summary>
        /// Import a pattern file and create a DrawingForm
        /// </summary>
        /// <param name="filePath">Path to the file to import</param>
        /// <param name="progressCallback">Optional progress callback (0.0 to 1.0)</param>
        /// <returns>DrawingForm object</returns>
        Task<DAP.DrawingForm> ImportAsync(string filePath, Action<double, string> progressCallback = null);

        /// <summary>
        /// Validate a file before importing (optional)
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <returns>Validation result</returns>
        Task<ImportValidationResult> ValidateAsync(string filePath);
    }
}
