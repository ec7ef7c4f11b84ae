/*
 * Request body for one address, reused for billing and shipping on invoice requests; it carries
 * both a numeric CountryId and a Country string, with nothing tying them together.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class AddInvoiceAddressRequest
    {
        public string Name { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public int CountryId { get; set; }
        public string Country { get; set; }
    }
}
