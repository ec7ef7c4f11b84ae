/*
 * Request body carrying a nullable default pricing tier id, so null can be sent.
 */
using System.ComponentModel.DataAnnotations.Schema;


namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerRequests
{
    public class SetCRMCustomerPricingTierRequest
    {
        public int? DefaultPricingTierId { get; set; }
    }
}
