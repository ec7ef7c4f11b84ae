/*
 * Adds a single Part property to the members inherited from BaseResponse.
 */
namespace ZALRERIO.Dto.Models.Responses.PartResponses
{
    public class GetPartResponse : BaseResponse
    {
        public Part Part { get; set; }
    }
}
