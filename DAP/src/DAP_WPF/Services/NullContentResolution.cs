/*
 * Two choices, Clear and Preserve, with default values 0 and 1.
 */
namespace DAP_WPF.Services
{
    public enum NullContentResolution
    {
        Clear,
        Preserve
    }
}
