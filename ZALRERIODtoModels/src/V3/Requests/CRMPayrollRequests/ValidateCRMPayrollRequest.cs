/*
 * Request body carrying only a payroll name string to validate.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMPayrollRequests
{
    public class ValidateCRMPayrollRequest
    {
        public string PayrollName { get; set; }
    }
}
