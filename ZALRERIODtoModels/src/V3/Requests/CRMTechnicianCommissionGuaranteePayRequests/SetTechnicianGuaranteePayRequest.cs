/*
 * Request body carrying a nullable guarantee pay amount and a nullable payroll id.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMTechnicianCommissionGuaranteePayRequests
{
    public class SetTechnicianGuaranteePayRequest
    {

        public decimal? GuaranteePay { get; set; }

        public int? CRMPayrollId { get; set; }
    }
}
