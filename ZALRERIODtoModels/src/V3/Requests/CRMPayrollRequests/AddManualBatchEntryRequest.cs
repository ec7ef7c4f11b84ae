/*
 * Request body for a manual batch entry holding an amount and memo tied to one technician id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMPayrollRequests
{
    public class AddManualBatchEntryRequest
    {

        public decimal Amount { get; set; }

        public int TechnicianId { get; set; }

        public string Memo { get; set; }
    }
}
