namespace ZALRERIO.Dto.Models.Responses.PartResponses
{
    /// <summary>
    /// Install material for one part. Nothing in this class strips HTML from InstallNotes, so the
    /// producer must remove tags before setting it.
    /// </summary>
    public class GetPartDetailsResponse
    {
        /// <summary>
        /// Notes for installing the part, plain text is expected - remove html tags from blob string.
        /// </summary>
        public string InstallNotes { get; set; }

        /// <summary>
        /// Url to install image
        /// </summary>
        public string InstallImageUrl { get; set; }

        /// <summary>
        /// Url to tack diagram
        /// </summary>
        public string TackDiagramUrl { get; set; }

        /// <summary>
        /// Url to video
        /// </summary>
        public string VideoUrl { get; set; }

        /// <summary>
        /// Url to pdf
        /// </summary>
        public string PDFUrl { get; set; }
    }
}
