/*
 * Update request that takes every field of the add request by inheritance and adds none of its
 * own.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerRequests
{
    public class UpdateCommunicationPreferenceRequest : AddCommunicationPreferenceRequest
    {
    }
}
