/*
 * Request body for creating an invoice, nesting two address requests and a list of line item
 * requests under customer, location and date fields.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class AddInvoiceRequest
    {
        public long CRMCustomerId { get; set; }
        public int LocationId { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string Memo { get; set; }
        public AddInvoiceAddressRequest BillingAddress { get; set; }
        public AddInvoiceAddressRequest ShippingAddress { get; set; }
        public List<AddInvoiceLineItemRequest> LineItems { get; set; }
    }
}
