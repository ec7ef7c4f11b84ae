/*
 * Request body carrying the replacement note text; its shape matches the add-note request exactly.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerVehicleInventoryNoteRequests
{
    public class UpdateCRMCustomerVehicleInventoryNoteRequest
    {
        public string Note { get; set; }
    }
}
