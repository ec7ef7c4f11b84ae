/*
 * Records one earlier transfer from a distributor pool to a customer: invoice number, customer,
 * expiry, total amount, quantity allocated, when and by whom it was transferred, the linked credit
 * ledger id and the type.
 */
using System;

namespace ZALRERIO.Dto.Models.Responses.PlotSecurityTokenResponses
{
    public class PreviouslyAllocatedPSTResponse
    {
        public Guid DistributorPoolId { get; set; }
        public string AuthorizedDealerInvoiceNumber { get; set; }
        public int CustomerId { get; set; }

        public string CustomerName { get; set; }
        public DateTime ExpiresAt { get; set; }
        public decimal TotalAmount { get; set; }
        public int QuantityAllocated { get; set; }
        public DateTime TransferredOn { get; set; }
        public string TransferredByUser { get; set; }
        public Guid CreditLedgerId { get; set; }
        /// <summary>
        /// PstType is a plain int here, whereas other responses in this namespace use EnPSTType.
        /// </summary>
        public int PstType { get; set; }
    }
}
