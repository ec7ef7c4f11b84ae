namespace DAP_WPF.Services.PatternImportExport
{
    /// <summary>
    /// Result of checking a file before it is imported.
    /// </summary>
    public class ImportValidationResult
    {
    }
}
