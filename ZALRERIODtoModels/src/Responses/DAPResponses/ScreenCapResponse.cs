/*
 * Holds one flag, Allowed, which is false until it is set.
 */
namespace ZALRERIO.Dto.Models.Responses.DAPResponses
{
    public class ScreenCapResponse
    {
        public bool Allowed { get; set; }
    }
}
