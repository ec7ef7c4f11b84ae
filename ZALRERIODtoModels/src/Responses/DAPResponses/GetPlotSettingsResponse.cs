/*
 * Declares an empty class; its instances carry no data of their own.
 */
namespace ZALRERIO.Dto.Models.Responses.DAPResponses
{
    public class GetPlotSettingsResponse
    {
    }
}
