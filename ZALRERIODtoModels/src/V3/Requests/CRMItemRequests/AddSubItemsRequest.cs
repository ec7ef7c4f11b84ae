namespace ZALRERIO.Dto.Models.V3.Requests.CRMItemRequests
{
    public class AddSubItemsRequest
    {
        /// <summary>
        /// The list is null when omitted. Duplicates are not removed here.
        /// </summary>
        public List<int> SubItems { get; set; }
    }
}
