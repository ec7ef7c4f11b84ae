/*
 * Request body carrying the full set of inventory vehicle fields for an update, identical in shape
 * to the add request. A nullable field cannot tell an omitted value from an explicit null.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerVehicleInventoryRequests
{
    public class UpdateCRMCustomerVehicleInventoryRequest
    {
        /// <summary>
        /// CRMCustomerId is a plain long, so a request that leaves it out arrives as 0.
        /// </summary>
        public long CRMCustomerId { get; set; }
        public string VIN { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string SubModel { get; set; }
        public string Color { get; set; }
        public int? Year { get; set; }
        public short? DoorCount { get; set; }
        public bool? DealerCertified { get; set; }
        public decimal? MSRP { get; set; }
        public decimal? SellingPrice { get; set; }
        public DateTime? StockedDate { get; set; }
        public int? DaysInStock { get; set; }
        public string StockNumber { get; set; }
        public int? Miles { get; set; }
        public string VehicleCondition { get; set; }
    }
}
