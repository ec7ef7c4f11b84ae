/*
 * Request body carrying a list of outbound contact strings for an invoice.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class UpdateInvoiceOutboundContactRequest
    {
        public List<string> OutboundContacts { get; set; }
    }
}
