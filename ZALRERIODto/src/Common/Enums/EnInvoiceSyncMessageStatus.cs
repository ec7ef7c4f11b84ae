/*
 * Seven statuses for an invoice sync message, numbered 1 to 7.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnInvoiceSyncMessageStatus
    {
        Pending = 1,
        Received = 2,
        Failed = 3,
        Sent = 4,
        Committed = 5,
        Completed = 6,
        Cancelled = 7
    }
}
