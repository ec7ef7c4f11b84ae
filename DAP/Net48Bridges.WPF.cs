// net48 bridges of the DAP_WPF app for the .NET Core APIs its files call and that neither PolySharp nor Polyfill supplies (GUIDE, Build decisions).
namespace System.Threading.Tasks
{
    internal static class Net48WpfBridges
    {
        extension(Task task)
        {
            // Only RanToCompletion counts; faulted and canceled tasks are completed but give
            // false.
            public bool IsCompletedSuccessfully => task.Status == TaskStatus.RanToCompletion;
        }
    }
}
