/*
 * Request body for changing a tier price override; same fields as the add form, with LocationId
 * placed before PricingTierId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMItemPricingRequests
{
    public class UpdateCRMItemPricingLocationOverrideRequest
    {
        public int? LocationId { get; set; }
        public int PricingTierId { get; set; }
        public int CurrencyId { get; set; }
        public decimal Amount { get; set; }
    }
}
