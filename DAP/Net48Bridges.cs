// net48 bridges for the .NET Core APIs the files call and that neither PolySharp nor Polyfill supplies (GUIDE, Build decisions).
using System.Diagnostics;
using System.Threading.Tasks;

namespace System
{
    internal static class Net48Bridges
    {
        extension(ValueTask)
        {
            public static ValueTask<T> FromResult<T>(T result) => new ValueTask<T>(result);
        }

        extension(Environment)
        {
            /// <summary>Milliseconds since the system started: the monotonic clock behind Stopwatch counts from boot on Windows and Linux.</summary>
            public static long TickCount64 => Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
        }
    }
}
