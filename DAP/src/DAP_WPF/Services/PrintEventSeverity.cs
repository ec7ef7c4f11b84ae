/*
 * Three severity levels, Info, Warning and Error, numbered 0 to 2.
 */
namespace DAP_WPF.Services
{
    public enum PrintEventSeverity
    {
        Info,
        Warning,
        Error
    }
}
