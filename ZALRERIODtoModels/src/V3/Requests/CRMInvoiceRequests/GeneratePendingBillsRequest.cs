namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    /// <summary>
    /// Request to generate multiple invoices from grouped line items.
    /// </summary>
    public class GeneratePendingBillsRequest
    {
        public List<GeneratePendingBillRequest> PendingBills { get; set; }
    }

    /// <summary>
    /// Represents a single invoice to be created from a group of line items.
    /// </summary>
    public class GeneratePendingBillRequest
    {
        /// <summary>
        /// This Id is a string, while each line item's Id is a Guid.
        /// </summary>
        public string Id { get; set; }
        public long CRMCustomerId { get; set; }
        public DateTime InvoiceDate { get; set; }

        /// <summary>
        /// Line items that belong to this pending bill.
        /// </summary>
        public List<GeneratePendingBillLineItemRequest> Items { get; set; }
    }

    /// <summary>
    /// Line item of a pending bill.
    /// </summary>
    public class GeneratePendingBillLineItemRequest
    {
        public Guid Id { get; set; }
        public string GroupingKey { get; set; }
        public decimal? ItemAmount { get; set; }
        public int LineItemNumber { get; set; }
        public decimal WorkOrderLineItemQuantity { get; set; }
        /// <summary>
        /// LocationId is set per line item, not on the bill, so items in one bill may carry
        /// different locations.
        /// </summary>
        public int LocationId { get; set; }
        public long WorkOrderLineItemId { get; set; }
        public string WorkOrderLineItemDescription { get; set; }
        public int WorkItemId { get; set; }
        /// <summary>
        /// This is a computed, read-only property, so it cannot be set from a request body. It
        /// returns ItemAmount times quantity, or 0 when ItemAmount is null. For example, an
        /// ItemAmount of 12.50 with a quantity of 3 gives 37.50.
        /// </summary>
        public decimal UnitPrice => ItemAmount is null ? 0.0M : ItemAmount.Value * WorkOrderLineItemQuantity;
        public string WorkOrderLineInvoiceMemo { get; set; }
    }
}
