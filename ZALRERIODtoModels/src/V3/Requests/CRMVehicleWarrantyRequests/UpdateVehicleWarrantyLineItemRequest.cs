/*
 * Request body carrying a single registration status enum value for a warranty line item.
 */
using ZALRERIO.Dto.Common.Enums;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMVehicleWarrantyRequests
{
    public class UpdateVehicleWarrantyLineItemRequest
    {
        /// <summary>
        /// Warranty Registration Status
        /// </summary>
        public EnZALRERIOVehicleWarrantyWarrantyRegistrationStatus Status { get; set; }
    }
}
