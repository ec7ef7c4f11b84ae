using ZALRERIO.Dto.Common.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace ZALRERIO.Dto.Models.V3.Requests.CRMVehicleWarrantyRequests
{
    /// <summary>
    /// Vehicle Warranty Line Item Request
    /// </summary>
    public class AddVehicleWarrantyLineItemRequest
    {
        public AddVehicleWarrantyLineItemRequest()
        {
            // Starts with an empty list so callers can Add rolls without a null check. A body with
            // no rolls field keeps it empty, while an explicit JSON null replaces it with null.
            // RollTypeId is nullable, unlike the three ids above it.
            LineItemRolls = new List<AddVehicleWarrantyLineItemRollRequest>();
        }


        /// <summary>
        /// Warranty Service Type Id
        /// </summary>
        public int ServiceTypeId { get; set; }
        /// <summary>
        /// Warranty Coverage Id
        /// </summary>
        public int CoverageId { get; set; }
        /// <summary>
        /// Product Line Id
        /// </summary>
        public int ProductLineId { get; set; }
        /// <summary>
        /// Roll Type Id
        /// </summary>
        public int? RollTypeId { get; set; }

        /// <summary>
        /// LineItem Rolls
        /// </summary>
        public List<AddVehicleWarrantyLineItemRollRequest> LineItemRolls { get; set; }
    }


    /// <summary>
    /// Vehicle Warranty Line Roll Item Request
    /// </summary>
    public class AddVehicleWarrantyLineItemRollRequest
    {
        /// <summary>
        /// Roll Id
        /// </summary>
        public string RollId { get; set; }
    }
}
