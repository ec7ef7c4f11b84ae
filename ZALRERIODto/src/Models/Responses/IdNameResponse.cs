/*
 * Adds an integer id and a name to the base response.
 */
namespace ZALRERIO.Dto.Models.Responses
{
    public class IdNameResponse : BaseResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

}
