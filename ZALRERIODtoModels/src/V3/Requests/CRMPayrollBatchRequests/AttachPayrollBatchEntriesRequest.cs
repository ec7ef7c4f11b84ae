/*
 * Request body carrying a list of batch entry ids as ints.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMPayrollBatchRequests
{
    public class AttachPayrollBatchEntriesRequest
    {
        public List<int> BatchEntries { get; set; }
    }
}
