/*
 * Request body carrying one new decimal override amount for a percentage-of-ticket commission.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMTechnicianCommissionPercentageTicketRequests
{
    public class UpdateCommissionPercentageTicketRequest
    {
        public decimal OverrideAmount { get; set; }
    }
}
