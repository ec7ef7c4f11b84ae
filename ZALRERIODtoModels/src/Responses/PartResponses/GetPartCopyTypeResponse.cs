/*
 * Adds to BaseResponse one string carrying a part's copy type.
 */
namespace ZALRERIO.Dto.Models.Responses.PartResponses
{
    public class GetPartCopyTypeResponse : BaseResponse
    {
        public string PartCopyType { get; set; }
    }
}
