/*
 * Exposes the optimizer in n64dll.dll as static extern calls: opening and closing it, setting and
 * inquiring trial counts, time limits, utilisation thresholds and selection criteria, defining
 * user trial sets, installing data callbacks and reading back trial results. Setters pass values
 * in, while each NInq call passes pointers through ref parameters and the library writes its
 * answer into the caller's variables. No EntryPoint is given, so each method binds by its own
 * name, and renaming one raises EntryPointNotFoundException at its first call.
 */
using PartsDesignControl.Operation.Positioning.Nesting.Nestlib;
using System.Runtime.InteropServices;

namespace Nestlib
{
	public class OptimApi
	{
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOpenOptimizer();

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NEnableOptimizer(short ifEnabled);

        /// <summary>
        /// maxTrials is a 16-bit short; an int cast down in an unchecked context wraps, so 40000
        /// arrives as -25536.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetMaxTrials(short maxTrials);

        /// <summary>
        /// All three values travel in one call, and NInqOptNestedLenAsTrialSelectionCriteria reads
        /// the same three back through refs in the same order.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptSetNestedLenAsTrialSelectionCriteria(
            Bool ifNestedLenAsTrialSelCriteria,
            Bool ifUserDefinedLen,
            double userDefinedLen);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqMaxTrials(ref short maxTrials);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOptNestedLenAsTrialSelectionCriteria(
            ref Bool ifNestedLenAsTrialSelCriteria,
            ref Bool ifUserDefinedLen,
            ref double userDefinedLen);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetMinImprovementUtil(double minImprovementUtil);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqMinImprovementUtil(ref double minImprovementUtil);

        /// <summary>
        /// A short caps the limit at 32767 seconds, just over nine hours, whereas
        /// NSetEnableOptimalNesting in NextGenApi takes an int.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetMaxTimeLimit(short maxTimeInSecs);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqMaxTimeLimit(ref short maxTimeInSecs);

        /// <summary>
        /// Each ref argument is pinned only for the call, so the result must be read from the
        /// caller's variable after return; the inquiries below follow the same pattern.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOverallUtil(ref double overAllUtil);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqBestUtil(ref double bestUtil);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOptLastNestedSheetSummary(ref double nestedLength, ref double nestedHeight);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOptLastNestedSheetLenWid(ref double nestedLength, ref double nestedHeight);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqImpOverDefault(ref double impUtil);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqBestImpOverDefault(ref double bestImpUtil);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NCloseOptimizer();

        /// <summary>
        /// Its lowercase first letter differs from every other export in this class; export lookup
        /// is case-sensitive, so the casing must stay as written.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int registerOptimizer();

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetClusterOptimizations(short ifClusterOpt);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqClusterOptimizations(ref short ifClusterOpt);

        /// <summary>
        /// verId selects whose trial total is written to totTrials; the enum is marshalled as its
        /// underlying integer type.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqTotAvailableTrials(optVersionIds verId, ref short totTrials);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOptBreakCause(ref optBreakIds breakId);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetVersionId(optVersionIds verId);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqVersionId(ref optVersionIds verId);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetGridOptimizations(short ifGridOptimize);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetProgressiveOptimizer();

        /// <summary>
        /// PartName goes as a null-terminated ANSI string under the default character set, and the
        /// flag is a short, not Bool.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetPartNaturalAxis(string PartName, short ifPartNaturalAxis);


        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptSelectTrialSet(int TrialSetID);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptSetToDefaultTrials();

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptSetTrialStartHeight(double startHeight);

        /// <summary>
        /// NOptDefineUDTBegin and NOptDefineUDTEnd bracket the three NOptSetUDTParam calls, which
        /// each take a name, a short index and a value, with one export per value type.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptDefineUDTBegin();

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptSetUDTParamInt(string name, short param, int Value);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptSetUDTParamDouble(string name, short param, double Value);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptSetUDTParamString(string name, short param, string Value);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptDefineUDTEnd();

        /// <summary>
        /// Picks one trial by optimizer type, trial set and number, the same pair that
        /// NInqOptBestTrialId and NInqOptCurrentTrialId report.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int NOptSelectTrial(OptimizerType OptType, int OptTrialSet, int TrialNum);    
		
        /// <summary>
        /// The delegate must stay referenced from managed code for as long as the library may call
        /// it; the marshaller holds no reference after return, so a collected delegate leaves
        /// native code with a dead pointer.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetReadOptDataCB(FPtrReadOptDataCB cb);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NSetWriteOptDataCB(FPtrWriteOptDataCB cb);

        /// <summary>
        /// This flag and its inquiry are int rather than short or Bool, so the width must match the
        /// native export.
        /// </summary>
        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NOptHonourUserStepAngle(int ifHonourUserStepAngle);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOptHonourUserStepAngle(ref int ifHonourUserStepAngle);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOptBestTrialId(ref int TrialSet, ref int TrialNo);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOptCurrentTrialId(ref int TrialSet, ref int TrialNo);

        [DllImport("n64dll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int NInqOptCurrentTrialData();
    }
}
