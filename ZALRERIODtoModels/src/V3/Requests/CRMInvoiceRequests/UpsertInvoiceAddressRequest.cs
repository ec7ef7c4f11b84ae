/*
 * Request body pairing billing and shipping addresses, both in the add-address shape.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoiceRequests
{
    public class UpsertInvoiceAddressRequest
    {
        public AddInvoiceAddressRequest BillingAddress { get; set; }
        public AddInvoiceAddressRequest ShippingAddress { get; set; }
    }
}
