/*
 * Three verdicts, NotRenderFailure, FirstOccurrence and Suppressed, valued 0 to 2.
 */
namespace DAP_WPF.Services
{
    public enum RenderFailureVerdict
    {
        NotRenderFailure,
        FirstOccurrence,
        Suppressed
    }
}
