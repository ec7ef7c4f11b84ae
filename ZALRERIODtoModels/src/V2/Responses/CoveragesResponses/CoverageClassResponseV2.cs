/*
 * Declares an empty class; its instances carry no data of their own.
 */
namespace ZALRERIO.Dto.Models.V2.Responses.CoveragesResponses
{
    public class CoverageClassResponseV2
    {
    }
}
