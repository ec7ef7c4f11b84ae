/*
 * Request body editing a payroll's name, description and dates; the add form's period and time
 * zone fields are absent.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMPayrollRequests
{
    public class UpdateCRMPayrollRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
