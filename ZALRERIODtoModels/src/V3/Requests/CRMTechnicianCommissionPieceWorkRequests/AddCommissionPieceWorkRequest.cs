/*
 * Request body for a technician's piece-work commission on one required item id from a start date,
 * with per-customer overrides whose customer id may be null.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMTechnicianCommissionPieceWorkRequests
{
    public class AddCommissionPieceWorkRequest
    {
        public int TechnicianId { get; set; }

        public DateTime StartDate { get; set; }

        public int CRMItemId { get; set; }

        public List<CommissionPieceWorkOverride> CRMCommissionTypeOverrides { get; set; }
    }

    public class CommissionPieceWorkOverride
    {
        public long? CRMCustomerId { get; set; }

        public decimal OverrideAmount { get; set; }
    }
}
