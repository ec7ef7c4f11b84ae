/*
 * Two content kinds, Document and Tool, numbered 0 and 1 by default.
 */
namespace DAP_WPF.Services.Enums
{
    public enum DockableContentType
    {
        Document,
        Tool
    }
}
