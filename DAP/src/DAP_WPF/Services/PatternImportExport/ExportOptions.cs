namespace DAP_WPF.Services.PatternImportExport
{
    /// <summary>
    /// Options for exporting a drawing to a file.
    /// </summary>
    public class ExportOptions
    {
    }
}
