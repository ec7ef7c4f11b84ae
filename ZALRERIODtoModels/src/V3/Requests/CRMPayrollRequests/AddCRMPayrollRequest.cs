/*
 * Request body defining a payroll schedule: name, description, effective and optional end dates, a
 * time zone string and a period id.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMPayrollRequests
{
    public class AddCRMPayrollRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Timezone { get; set; }
        public int PeriodId { get; set; }
        /// <summary>
        /// DayOfWeek, MonthlyPeriodId and SemiMonthlyPeriodId are nullable, so each may be omitted
        /// from a request.
        /// </summary>
        public int? DayOfWeek { get; set; }
        public int? MonthlyPeriodId { get; set; }
        public int? SemiMonthlyPeriodId { get; set; }
    }
}
