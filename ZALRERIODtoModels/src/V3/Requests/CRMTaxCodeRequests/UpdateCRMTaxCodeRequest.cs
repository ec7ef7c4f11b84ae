/*
 * Request body editing a tax code; unlike the add request it has no TaxCode string, and it adds an
 * Inactive flag.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMTaxCodeRequests
{
    public class UpdateCRMTaxCodeRequest
    {

        public string Description { get; set; }
        public string Reference { get; set; }
        public string CountryCode { get; set; }
        public decimal Rate { get; set; }

        public bool Inactive { get; set; }
    }
}
