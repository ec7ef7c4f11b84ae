namespace ZALRERIO.Dto.Models.V3.Requests.CRMVehicleWarrantyRequests
{
    public class UpdateVehicleWarrantyRequest
    {
        /// <summary>
        /// Only contacts and culture can be changed through this type.
        /// </summary>
        public List<string> OutboundContacts { get; set; }
        public string CultureName { get; set; }
    }

    /// <summary>
    /// The license field is named License here but LicenseNumber in RegisterVehicleWarrantyRequest.
    /// </summary>
    public class UpdateZALRERIOVehicleRequest
    {
        /// <summary>
        /// Vehicle Make
        /// </summary>
        public string Make { get; set; }
        /// <summary>
        /// Vehicle Model
        /// </summary>
        public string Model { get; set; }
        /// <summary>
        /// Vehicle Year
        /// </summary>
        public int? Year { get; set; }
        /// <summary>
        /// Vehicle Color
        /// </summary>
        public string Color { get; set; }
        /// <summary>
        /// Vehicle License
        /// </summary>
        public string License { get; set; }
        /// <summary>
        /// Vehicle ModifiedDate
        /// </summary>
        public DateTime? ModifiedDate { get; set; }
        /// <summary>
        /// Vehicle  ModifiedByUserId
        /// </summary>
        public int? ModifiedByUserId { get; set; }
    }
}
