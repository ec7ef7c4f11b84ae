/*
 * Request body carrying a list of location ids as ints.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMItemRequests
{
    public class AddCRMItemLocationRequest
    {
        public List<int> Locations { get; set; }
    }
}
