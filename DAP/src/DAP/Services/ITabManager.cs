namespace DAP.Services
{
    /// <summary>
    /// Manages the drawing tabs of the main window.
    /// </summary>
    public interface ITabManager
    {
    }
}
