namespace ZALRERIO.Dto.Models.Responses.PlotResponses
{
    /// <summary>
    /// This object returns result of posting Plot
    /// </summary>
    public class PlotRecordResponse
    {
        /// <summary>
        /// Default constuctor
        /// </summary>
        public PlotRecordResponse()
        {
        }
        /// <summary>
        /// Constructor to use set allow plot and Id in one line
        /// </summary>
        /// <param name="allowPlot">If user can plot</param>
        /// <param name="identifier">original plotId</param>
        public PlotRecordResponse(bool allowPlot, int identifier = 0)
        {
            // This constructor sets only AllowPlot and Identifier, so Result and SerialNumber stay
            // null.
            AllowPlot = allowPlot;
            // identifier defaults to 0 when omitted, which matches the value the default
            // constructor leaves.
            Identifier = identifier;
        }
        /// <summary>
        /// If user can plot or not
        /// </summary>
        public bool AllowPlot { get; set; }

        /// <summary>
        /// Identifer that's required to be unique.
        /// </summary>
        public int Identifier { get; set; }

        /// <summary>
        /// If server allows plotting but does not save (true, FAIL)
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Serial Number
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
