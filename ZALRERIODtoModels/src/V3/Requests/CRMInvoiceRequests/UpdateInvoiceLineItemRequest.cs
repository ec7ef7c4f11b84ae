/*
 * Request body editing an invoice line; unlike the add form, it carries no item id or work order
 * line id.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class UpdateInvoiceLineItemRequest
    {
        public int LineItemNumber { get; set; }
        public decimal Amount { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public string Description { get; set; }
    }
}
