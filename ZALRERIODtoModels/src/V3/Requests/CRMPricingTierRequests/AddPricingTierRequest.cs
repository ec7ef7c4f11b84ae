/*
 * Request body for a new pricing tier with a name, a description and an int sort order.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMPricingTierRequests
{
    public class AddPricingTierRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }
    }
}
