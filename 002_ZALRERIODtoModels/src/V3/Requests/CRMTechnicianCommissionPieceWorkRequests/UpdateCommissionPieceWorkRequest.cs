using System.ComponentModel.DataAnnotations.Schema;

using ZALRERIO.Dto.Models.V3.Validators;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMTechnicianCommissionPieceWorkRequests
{
    public class UpdateCommissionPieceWorkRequest
    {
        public decimal OverrideAmount { get; set; }
    }
}
