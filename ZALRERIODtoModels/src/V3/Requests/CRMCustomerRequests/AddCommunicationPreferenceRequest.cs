/*
 * Request body for an email communication preference: an enable flag, an address string and a
 * delivery mode id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerRequests
{
    public class AddCommunicationPreferenceRequest
    {
        public bool EmailEnabled { get; set; }
        public string EmailAddresses { get; set; }
        public int EmailDeliveryModeId { get; set; }
    }
}
