using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.Responses.PatternResponses
{
    /// <inheritdoc />
    /// <summary>
    /// Class returned when getting details of pattern
    /// </summary>
    public class GetPatternResponse
    {
        /// <summary>
        /// Name of pattern
        /// </summary>
        public string PatternName { get; set; }

        /// <summary>
        /// Access fee currency (based off customter)
        /// </summary>
        public string AccessFeeCurrency { get; set; }

        /// <summary>
        /// Actual access fee (float)
        /// </summary>
        public double ActualAccessFee { get; set; }

        /// <summary>
        /// Comma delimted copy flags.
        /// </summary>
        public string CopyFlags { get; set; }

        /// <summary>
        /// Formatted access fee (string)
        /// </summary>
        public decimal DisplayAccessFee { get; set; }

        /// <summary>
        /// Pattern
        /// </summary>
        public byte[] PatternInfo { get; set; }

        /// <summary>
        /// Width of pattern in inches
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// length of pattern in inches
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Bool noting if a part is a revision
        /// </summary>
        public bool IsRevision { get; set; }

        /// <summary>
        /// Original part number if revision
        /// </summary>
        public string OriginalPartNumber { get; set; }

        #region -- 02-26-2020 New Features --

        /// <summary>
        /// Every element IDs that can be downloaded or tilize in the <see cref="ZALRERIO.Dto.Models.Video.VideoResponse"/>.
        /// </summary>
        public IEnumerable<int> VideoIds { get; set; }

        /// <summary>
        /// Every element IDs that can be downloaded or tilize in the <see cref="ZALRERIO.Dto.Models.Image.ImageResponse"/>
        /// </summary>
        public IEnumerable<int> ImageIds { get; set; }

        /// <summary>
        /// Every element IDs that can be downloaded or tilize in the <see cref="ZALRERIO.Dto.Models.TackDiagram.TackDiagramResponse"/>
        /// </summary>
        public IEnumerable<int> TackDiagramIds { get; set; }

        /// <summary>
        /// Every element IDs that can be downloaded or tilize in the <see cref="ZALRERIO.Dto.Models.InstalNote.InstallNoteResponse"/>
        /// </summary>
        public IEnumerable<int> InstallNotes { get; set; }

        /// <summary>
        /// Every element IDs that can be downloaded or tilize in the <see cref="InstallPdfResponse"/>
        /// </summary>
        /// <remarks>Might have a different or the same model as the InstalNote.</remarks>
        public IEnumerable<int> InstallPdfs { get; set; }
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public GetPatternResponse()
        {
        }

        /// <inheritdoc />
        /// <summary>
        /// Inialize Constuctor with a Pattern
        /// </summary>
        /// <param name="patternData"></param>
        public GetPatternResponse(byte[] patternData) : this()
        {
            // The array reference is stored as given and not copied, so later changes to
            // patternData show through PatternInfo. A null argument leaves PatternInfo null. Every
            // other property keeps its default value. VideoIds, ImageIds, TackDiagramIds,
            // InstallNotes and InstallPdfs stay null, so callers must check them before
            // enumerating. Width, Length, ActualAccessFee and DisplayAccessFee are zero, and
            // IsRevision is false.
            PatternInfo = patternData;
        }
    }
}
