namespace ZALRERIO.Dto.Models.Responses.PlotLabelResponses
{
    /// <summary>
    /// Returning label
    /// </summary>
    public class GetPlotLabelResponse : BaseResponse
    {
         /// <summary>
        /// Actual Format (use default for page size).
        /// </summary>
        public string Format { get; set; }
    }
}
