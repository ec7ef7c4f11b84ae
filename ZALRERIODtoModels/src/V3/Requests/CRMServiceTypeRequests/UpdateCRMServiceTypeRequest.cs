/*
 * Request body editing a service type, with the add form's fields plus an Inactive flag that is
 * false when omitted.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMServiceTypeRequests
{
    public class UpdateCRMServiceTypeRequest
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public decimal? PercentageOfTicket { get; set; }
        public bool Inactive { get; set; }
    }
}
