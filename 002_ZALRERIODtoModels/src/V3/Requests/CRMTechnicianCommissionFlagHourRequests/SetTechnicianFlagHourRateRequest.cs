using System.ComponentModel.DataAnnotations.Schema;

using ZALRERIO.Dto.Models.V3.Validators;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMTechnicianCommissionFlagHourRequests
{
    public class SetTechnicianFlagHourRateRequest
    {

        public decimal? FlagHours { get; set; }
    }
}
