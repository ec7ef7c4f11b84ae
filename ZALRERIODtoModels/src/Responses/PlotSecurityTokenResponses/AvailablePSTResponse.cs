/*
 * Describes one available ledger entry: its Guid, an external transaction id, an integer total and
 * available quantity, allocation time, SKU description and EnPSTType value.
 */
using System;
using ZALRERIO.Dto.Enums;

namespace ZALRERIO.Dto.Models.Responses.PlotSecurityTokenResponses
{
    public class AvailablePSTResponse
    {
        public Guid LedgerId { get; set; }
        public string NetsuiteTransactionId { get; set; }
        public int TotalAmount { get; set; }
        public DateTime AllocatedAt { get; set; }
        public string SkuDescription { get; set; }
        public EnPSTType PstType { get; set; }
        public int AvailableQuantity { get; set; }
    }
}
