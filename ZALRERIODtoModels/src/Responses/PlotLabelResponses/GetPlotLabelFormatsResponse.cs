using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.Responses.PlotLabelResponses
{
    /// <summary>
    /// Object containing list of available lalbe formates on device
    /// </summary>
    public class GetPlotLabelFormatsResponse : BaseResponse
    {
        /// <summary>
        /// Object containing info about available label formats
        /// </summary>
        public List<GetPlotLabelFormats> LabelFormats { get; set; }
    }

    /// <summary>
    /// One available label format. Length and Width are nullable, so a format can report no size,
    /// and consumers must handle null rather than assume zero.
    /// </summary>
    public class GetPlotLabelFormats
    {
        /// <summary>
        /// ID of format
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Image source
        /// </summary>
        public string ImageSource { get; set; }

        /// <summary>
        /// label length
        /// </summary>
        public int? Length { get; set; }

        /// <summary>
        /// Name of format
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Label width
        /// </summary>
        public int? Width { get; set; }
    }
}
