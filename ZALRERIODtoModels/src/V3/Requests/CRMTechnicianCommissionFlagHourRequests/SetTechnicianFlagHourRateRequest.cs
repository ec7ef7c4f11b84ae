/*
 * Request body carrying a nullable flag-hour value for a technician.
 */
using System.ComponentModel.DataAnnotations.Schema;


namespace ZALRERIO.Dto.Models.V3.Requests.CRMTechnicianCommissionFlagHourRequests
{
    public class SetTechnicianFlagHourRateRequest
    {

        public decimal? FlagHours { get; set; }
    }
}
