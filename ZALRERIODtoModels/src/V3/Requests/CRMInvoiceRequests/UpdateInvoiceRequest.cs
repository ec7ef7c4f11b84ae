/*
 * Request body for editing an invoice, with StartDate in place of InvoiceDate, no customer or
 * location, and upsert-shaped line items that carry an Id.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class UpdateInvoiceRequest
    {
        public DateTime StartDate { get; set; }
        public string Memo { get; set; }
        public AddInvoiceAddressRequest BillingAddress { get; set; }
        public AddInvoiceAddressRequest ShippingAddress { get; set; }
        public List<UpsertInvoiceLineItemRequest> LineItems { get; set; }
    }
}
