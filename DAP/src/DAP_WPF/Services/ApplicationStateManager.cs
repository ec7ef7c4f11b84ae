namespace DAP_WPF.Services;

/// <summary>
/// State of the running program that the web page sets.
/// </summary>
public class ApplicationStateManager
{
    /// <summary>
    /// The location the user works at, or null when none is chosen.
    /// </summary>
    public int? LocationId { get; set; }
}
