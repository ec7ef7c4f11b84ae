/*
 * Request body for changing a customer price override; it has exactly the fields of the add form,
 * in the same order.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMItemPricingRequests
{
    public class UpdateCRMItemPricingCustomerOverrideRequest
    {
        public long CRMCustomerId { get; set; }
        public int? LocationId { get; set; }
        public int CurrencyId { get; set; }
        public decimal Amount { get; set; }
    }
}
