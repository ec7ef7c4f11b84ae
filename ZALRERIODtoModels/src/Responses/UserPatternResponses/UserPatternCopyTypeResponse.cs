/*
 * Adds one string of user pattern copy flags to BaseResponse.
 */
namespace ZALRERIO.Dto.Models.Responses.UserPatternResponses
{
    public class UserPatternCopyTypeResponse : BaseResponse
    {
        public string UserPatternCopyFlags { get; set; }
    }
}
