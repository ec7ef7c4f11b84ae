/*
 * Request body carrying one new decimal override amount for a piece-work commission.
 */
using System.ComponentModel.DataAnnotations.Schema;


namespace ZALRERIO.Dto.Models.V3.Requests.CRMTechnicianCommissionPieceWorkRequests
{
    public class UpdateCommissionPieceWorkRequest
    {
        public decimal OverrideAmount { get; set; }
    }
}
