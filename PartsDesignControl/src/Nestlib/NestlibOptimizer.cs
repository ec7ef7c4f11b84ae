/*
 * Native optimizer interop: a parameterless Cdecl overlap error callback and enums for optimizer
 * attributes, state, trial sets, type, break reasons and versions.
 */
using System.Runtime.InteropServices;

namespace Nestlib
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int FPtrOverlapErrorHandlerCB();

    /// <summary>
    /// Attribute ids come in blocks of ten: 0 for the default, then 10 to 12, 20 to 24 and 30 to
    /// 33.
    /// </summary>
    public enum OptimizerAttributesforUDT
    {
        OPT_DEFAULT_ATTRIB = 0,
        OPT_NEST_CORNER = 10,
        OPT_NEST_DIRN = 11,
        OPT_MULTI_CORNER_NEST = 12,
        OPT_FIT_TYPE = 20,
        OPT_PART_PRIORITY = 21,
        OPT_PART_COM_EDGE = 22,
        OPT_STEP_ANGLE = 23,
        OPT_PART_FREE_ROT = 24,
        OPT_PART_SEQ_TYPE = 30,
        OPT_EXACT_NEST = 31,
        OPT_ACCURATE_NEST = 32,
        OPT_INTELLEX_NEST = 33,
    }

    public enum OptimizerBreak
    {
        OPTIMIZER_BREAK = -1,
    }

    public enum OptimizerState
    {
        STATE_OPTIMIZER_INIT = 0,
        STATE_OPTIMIZER_OPEN = 1,
    }

    /// <summary>
    /// OPTIMIZER_TRIAL_NULL at 99 has no counterpart in the domain OptimizerTrialSet enum, whose
    /// other values are the same.
    /// </summary>
    public enum OptimizerTrialSet
    {
        OPT_SEQ_TRIALSET = 3,
        OPT_RND_TRIALSET = 4,
        OPT_MULTPRT_TRIALSET = 9,
        OPT_CLS_TRIALSET = 13,
        OPT_NATAXIS_TRIALSET = 14,
        OPT_ENHFIT_TRIALSET = 15,
        OPT_NEWHEU_TRIALSET = 16,
        OPT_XYFIT_TRIALSET = 17,
        OPT_GRIDFIT_TRIALSET = 18,
        OPT_NESTDIRN_TRIALSET = 19,
        OPT_CORNER_OPT_TRIALSET = 20,
        OPT_BKTRACK_TRIALSET = 90,
        OPTIMIZER_TRIAL_NULL = 99,
    }

    public enum OptimizerType
    {
        OPT_BASE = 1,
        OPT_GRID = 2,
        OPT_BACK_TRACK = 3,
    }

    public enum optBreakIds
    {
        OPT_BREAK_TRIAL = 0,
        OPT_BREAK_TIME = 1,
        OPT_BREAK_UTIL = 2,
        OPT_BREAK_USER = 3,
    }

    /// <summary>
    /// The two negative ids sit below all numbered versions, which start at 0 and rise to 100.
    /// </summary>
    public enum optVersionIds
    {
        OPT_VERSION_NONINT = -2,
        OPT_VERSION_LATEST = -1,
        OPT_VERSION_8_0 = 0,
        OPT_VERSION_8_5 = 5,
        OPT_VERSION_10_0 = 100,
    }
}
