/*
 * Links a plot id to its work order text, PoroNumber, stock number and VIN strings.
 */
namespace ZALRERIO.Dto.Models.Responses.PlotResponses
{
    public class WorkOrderResponse
    {
        public int PlotId { get; set; }

        public string PoroNumber { get; set; }

        public string StockNumber { get; set; }

        public string Vin { get; set; }

        public string WorkOrder { get; set; }
    }
}
