/*
 * Request body carrying the target payroll batch status as an enum value.
 */
using ZALRERIO.Dto.Common.Enums;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMPayrollBatchRequests
{
    public class UpdatePayrollBatchStatusRequest
    {
        public EnPayrollBatchStatus UpdatedStatus { get; set; }
    }
}
