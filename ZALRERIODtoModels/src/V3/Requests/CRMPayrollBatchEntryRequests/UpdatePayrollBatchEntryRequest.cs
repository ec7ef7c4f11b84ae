/*
 * Request body carrying a new decimal amount and memo for an existing payroll batch entry.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMPayrollBatchEntryRequests
{
    public class UpdatePayrollBatchEntryRequest
    {
        public decimal Amount { get; set; }

        public string Memo { get; set; }
    }
}
