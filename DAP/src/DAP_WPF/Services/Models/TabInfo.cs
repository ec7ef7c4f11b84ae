namespace DAP_WPF.Services.Models
{
    /// <summary>
    /// Details of one drawing tab.
    /// </summary>
    public class TabInfo
    {
    }
}
