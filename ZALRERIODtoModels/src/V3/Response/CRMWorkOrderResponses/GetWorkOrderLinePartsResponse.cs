/*
 * Declares an empty class; its instances carry no data of their own.
 */
namespace ZALRERIO.Dto.Models.V3.Response.CRMWorkOrderResponses
{
    public class GetWorkOrderLinePartsResponse
    {
    }
}
