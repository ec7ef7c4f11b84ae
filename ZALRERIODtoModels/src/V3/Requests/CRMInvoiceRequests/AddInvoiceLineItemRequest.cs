/*
 * Request body for one new invoice line, tied to an item id and optionally to a work order line.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class AddInvoiceLineItemRequest
    {
        public string Description { get; set; }
        public int LineItemNumber { get; set; }
        public int CRMItemId { get; set; }
        /// <summary>
        /// Amount, Quantity and UnitPrice are all sent; nothing here derives one from the others.
        /// </summary>
        public decimal Amount { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public long? CRMWorkOrderLineItemId { get; set; }
    }
}
