/*
 * Request body setting a price for a currency and pricing tier; Price is nullable, so null can be
 * sent.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMItemPricingRequests
{
    public class UpdateCRMItemPricingRequest
    {
        public int CurrencyId { get; set; }
        public int PricingTierId { get; set; }
        public decimal? Price { get; set; }
    }
}
