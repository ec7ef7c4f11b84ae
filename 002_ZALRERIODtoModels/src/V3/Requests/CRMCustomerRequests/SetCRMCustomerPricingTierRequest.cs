using System.ComponentModel.DataAnnotations.Schema;

using ZALRERIO.Dto.Models.V3.Validators;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerRequests
{
    public class SetCRMCustomerPricingTierRequest
    {
        public int? DefaultPricingTierId { get; set; }
    }
}
