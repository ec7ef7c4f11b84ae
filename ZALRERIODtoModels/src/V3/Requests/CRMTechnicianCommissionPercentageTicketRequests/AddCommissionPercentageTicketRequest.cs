/*
 * Request body for a technician's percentage-of-ticket commission from a start date, with an
 * optional item id and two override lists, one keyed by customer and one by service type.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMTechnicianCommissionPercentageTicketRequests
{
    public class AddCommissionPercentageTicketRequest
    {
        public int TechnicianId { get; set; }

        public int? CRMItemId { get; set; }

        public DateTime StartDate { get; set; }

        public List<CommissionPercentageTicketOverride> CRMCommissionTypeOverrides { get; set; }

        public List<CommissionPercentageTicketServiceTypeOverride> CRMServiceTypeOverrides { get; set; }
    }

    public class CommissionPercentageTicketOverride
    {
        /// <summary>
        /// CRMCustomerId is nullable here, while the service type override below requires its id.
        /// </summary>
        public long? CRMCustomerId { get; set; }

        /// <summary>
        /// Each override carries its own decimal amount; no range is enforced on it.
        /// </summary>
        public decimal OverrideAmount { get; set; }
    }

    public class CommissionPercentageTicketServiceTypeOverride 
    {
        public int CRMServiceTypeId { get; set; }

        public decimal OverrideAmount { get; set; }
    }
}
