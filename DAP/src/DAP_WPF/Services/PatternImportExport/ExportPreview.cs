namespace DAP_WPF.Services.PatternImportExport
{
    /// <summary>
    /// What an export will write.
    /// </summary>
    public class ExportPreview
    {
    }
}
