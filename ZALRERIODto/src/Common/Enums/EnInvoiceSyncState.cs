/*
 * Nine invoice sync states, numbered 1 to 9, none of them zero.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnInvoiceSyncState
    {
        Initiated = 1,
        Queued = 2,
        Scheduled = 3,
        Running = 4,
        Paused = 5,
        Completed = 6,
        Cancelled = 7,
        Purged = 8,
        DeadLetter = 9
    }
}
