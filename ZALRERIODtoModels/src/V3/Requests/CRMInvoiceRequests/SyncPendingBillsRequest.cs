namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    /// <summary>
    /// Request to sync multiple pending bills to their accounting system
    /// </summary>
    public class SyncPendingBillsRequest
    {
        /// <summary>
        /// List of pending bills to sync
        /// </summary>
        public List<SyncPendingBillRequest> SyncPendingBills { get; set; } = new List<SyncPendingBillRequest>();
    }

    /// <summary>
    /// Represents a single pending bill to sync
    /// </summary>
    public class SyncPendingBillRequest
    {
        /// <summary>
        /// The ID of the CRMInvoice to sync
        /// </summary>
        public int CRMInvoiceId { get; set; }
    }
}
