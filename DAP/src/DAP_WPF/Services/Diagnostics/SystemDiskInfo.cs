namespace DAP_WPF.Services.Diagnostics
{
    /// <summary>
    /// One fixed disk of the support-bundle snapshot.
    /// </summary>
    public sealed record SystemDiskInfo(string Name, string Format, long TotalBytes, long FreeBytes);
}
