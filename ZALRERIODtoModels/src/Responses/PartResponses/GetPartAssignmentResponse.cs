/*
 * Carries one part-to-vehicle assignment as plain settable properties: a part number, a start and
 * end year, make, model, sub-model, series and description, with no logic.
 */
namespace ZALRERIO.Dto.Models.Responses.PartResponses
{
    public class GetPartAssignmentResponse
    {
        public int EndYear { get; set; }
        public string PartNumber { get; set; }
        public int StartYear { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string SubModel { get; set; }
        public string Series { get; set; }
        public string Description { get; set; }
    }
}
