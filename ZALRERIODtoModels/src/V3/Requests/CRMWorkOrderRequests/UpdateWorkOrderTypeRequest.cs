/*
 * Request body for editing a work order type: name, active flag, sort order, a set of
 * required-field flags, a photo count, invoice preferences and per-customer preference overrides.
 */
using ZALRERIO.Dto.Models.V3.Requests.CRMInvoicePreferences;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMWorkOrderRequests
{
    public class UpdateWorkOrderTypeRequest
    {
        public string Name { get; set; }
        public bool Inactive { get; set; }
        public int SortOrder { get; set; }
        public bool IsRORequired { get; set; }
        public bool IsVINRequired { get; set; }
        public bool IsPORequired { get; set; }
        public bool IsStockRequired { get; set; }
        public bool IsMemoRequired { get; set; }
        public bool IsYearMakeModelRequired { get; set; }
        public bool IsColorRequired { get; set; }
        public bool IsLicenseRequired { get; set; }
        public bool IsItemRequired { get; set; }
        public bool IsPartRequired { get; set; }
        public bool IsTechRequired { get; set; }
        /// <summary>
        /// PhotoCount is a plain int with no range check here, so zero or a negative value can be
        /// sent.
        /// </summary>
        public int PhotoCount { get; set; }
        public UpdateWorkOrderTypeInvoicePreferencesRequest InvoicePreferences { get; set; }
        /// <summary>
        /// The overrides use the add-override request type even in this update, and as an
        /// IEnumerable they may be null.
        /// </summary>
        public IEnumerable<AddWorkOrderTypeInvoicePreferencesCustomerOverrideRequest> InvoicePreferencesCustomerOverrides { get; set; }
    }
}
