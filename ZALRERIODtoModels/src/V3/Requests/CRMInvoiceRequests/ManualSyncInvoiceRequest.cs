/*
 * Request body carrying one external transaction id string for a manual sync.
 */
using System.ComponentModel.DataAnnotations.Schema;


namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class ManualSyncInvoiceRequest
    {
        public string ExternalTransactionId { get; set; }
    }
}
