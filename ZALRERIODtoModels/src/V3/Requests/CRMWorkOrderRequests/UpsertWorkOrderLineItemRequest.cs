/*
 * Request body for one work order line; Id is a long, Quantity is nullable, and technicians are
 * given as int ids.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMWorkOrderRequests
{
    public class UpsertWorkOrderLineItemRequest
    {
        public long Id { get; set; }
        public int CRMItemId { get; set; }
        public string Description { get; set; }
        public decimal? Quantity { get; set; }
        public List<int> Technicians { get; set; }
    }
}
