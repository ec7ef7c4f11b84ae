/*
 * Declares static entry points into the native nesting library n64dll.dll for the next-generation
 * options: mirroring, fast, optimal and multi-part nesting, part priority and a multi-part time
 * limit. Each call passes its settings by value and hands back the library's int status unchecked.
 */
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;
using System.Runtime.InteropServices;

namespace Nestlib
{
	public class NextGenApi
	{
		[DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetEnableNextGenAlgorithmSettings(Bool ifEnableNextGenAlgorithmSettings);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetXYMirroringOptions(Bool XYMirroringOptions);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetEnableFastNesting(Bool ifEnableFastNesting);

        /// <summary>
        /// maxTimeInSecs is a 32-bit int here, unlike the short time limits in OptimApi, so values
        /// above 32767 pass through without narrowing.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetEnableOptimalNesting(Bool ifEnableOptimalNesting, int maxTimeInSecs);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetEnableMultiPartNextGenNesting(Bool ifEnableMultiPartNextGenNesting);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetEnableHonourNextGenPartPriority(Bool ifEnableHonourNextGenPartPriority);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetNextGenMultiPartMaxTimeLimit(int maxTimeLimitInSeconds);
	}
}
