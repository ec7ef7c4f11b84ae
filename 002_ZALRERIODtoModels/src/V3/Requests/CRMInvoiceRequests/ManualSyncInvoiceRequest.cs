using System.ComponentModel.DataAnnotations.Schema;

using ZALRERIO.Dto.Models.V3.Validators;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class ManualSyncInvoiceRequest
    {
        public string ExternalTransactionId { get; set; }
    }
}
