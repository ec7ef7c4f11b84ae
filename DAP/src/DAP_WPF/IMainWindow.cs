namespace DAP_WPF
{
    /// <summary>
    /// The program's main window.
    /// </summary>
    public interface IMainWindow
    {
    }
}
