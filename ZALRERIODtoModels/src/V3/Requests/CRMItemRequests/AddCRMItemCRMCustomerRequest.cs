/*
 * Request body carrying a list of customer ids as longs.
 */
using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMItemRequests
{
    public class AddCRMItemCRMCustomerRequest
    {
        public List<long> Customers { get; set; }
    }
}
