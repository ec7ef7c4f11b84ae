/*
 * Declares an empty class; its instances carry no data of their own.
 */
namespace ZALRERIO.Dto.Models.Requests.PlotRequests
{
    public class PlotRequest
    {
    }
}
