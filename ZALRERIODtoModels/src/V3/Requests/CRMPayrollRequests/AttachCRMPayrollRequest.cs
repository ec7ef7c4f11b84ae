/*
 * Request body carrying a list of employee ids as ints.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMPayrollRequests
{
    public class AttachCRMPayrollRequest
    {
        public List<int> Employees { get; set; }
    }
}
