/*
 * Declares an empty class; its instances carry no data of their own.
 */
namespace ZALRERIO.Dto.Models.Responses.PartResponses
{
    public class Part
    {
    }
}
