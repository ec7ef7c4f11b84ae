/*
 * Declares an empty class; its instances carry no data of their own.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMInvoicePreferences
{
    public class AddWorkOrderTypeInvoicePreferencesCustomerOverrideRequest
    {
    }
}
