/*
 * Request body for registering a vehicle warranty: the identification number, sold-to and optional
 * registered-to customers, sale and vehicle details, location, mileage, outbound contacts and line
 * items, plus marine vessel fields and a culture name.
 */
using ZALRERIO.Dto.Models.V2.Requests;
using ZALRERIO.Dto.Models.V3.Requests.CRMCustomerRequests;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMVehicleWarrantyRequests
{
    public class RegisterVehicleWarrantyRequest
    {
        public string IdentificationNumber { get; set; }
        public long SoldToCRMCustomerId { get; set; }
        public long? RegisteredToCRMCustomerId { get; set; }
        /// <summary>
        /// This flag travels with a nullable RegisteredToCRMCustomerId; nothing here checks that
        /// the flag and the id agree.
        /// </summary>
        public bool SoldToAndRegisteredToAreSame { get; set; }
        public int WarrantyTypeId { get; set; }
        public DateTime SaleDate { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public int? Year { get; set; }
        public string Color { get; set; }
        public string LicenseNumber { get; set; }
        public int LocationId { get; set; }
        public int? Mileage { get; set; }
        /// <summary>
        /// IsMileageImperial is nullable, so the unit of Mileage may be left unstated.
        /// </summary>
        public bool? IsMileageImperial { get; set; }
        public List<string> OutboundContacts { get; set; }
        /// <summary>
        /// Each line item's constructor starts it with an empty rolls list, but this list itself
        /// has no default and may be null.
        /// </summary>
        public List<AddVehicleWarrantyLineItemRequest> LineItems { get; set; }

        #region Marine
        /// <summary>
        /// The marine fields are all nullable or reference types, so a registration without marine
        /// data can omit them.
        /// </summary>
        public int? MarineWaterTypeId { get; set; }
        public int? ServiceLocationId { get; set; }
        /// <summary>
        /// Vessel Name for Marine Warranty
        /// </summary>
        public string VesselName { get; set; }
        /// <summary>
        /// Vessel Length for Marine Warranty
        /// </summary>
        public decimal? VesselLength { get; set; }
        /// <summary>
        /// Vessel Length for Marine Warranty is Imperial?
        /// </summary>
        public bool? IsVesselLengthImperial { get; set; }
        #endregion

        public string CultureName { get; set; }
    }
}
