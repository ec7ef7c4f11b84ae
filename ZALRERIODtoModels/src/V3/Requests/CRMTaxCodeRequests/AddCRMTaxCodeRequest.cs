/*
 * Request body for a new tax code, with text identifiers and a non-nullable decimal Rate that
 * becomes 0 when omitted.
 */
using System.ComponentModel.DataAnnotations.Schema;


namespace ZALRERIO.Dto.Models.V3.Requests.CRMTaxCodeRequests
{
    public class AddCRMTaxCodeRequest
    {
        public string TaxCode { get; set; }
        public string Description { get; set; }
        public string Reference { get; set; }
        public string CountryCode { get; set; }
        public decimal Rate { get; set; }
    }
}
