/*
 * Request body for a new subsidiary: a name, three accounting system reference ids held as
 * strings, and a document number prefix.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMSubsidiaryRequests
{
    public class AddCRMSubsidiaryRequest
    {
        public string Name { get; set; }
        public string AccountingSystemId { get; set; }
        public string AccountingSystemDefaultFormId { get; set; }
        public string AccountingSystemDefaultLocationId { get; set; }
        public string DocumentNumberPrefix { get; set; }
    }
}
