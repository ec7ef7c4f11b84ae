/*
 * Describes one retail part search hit: part number, foot note and special note, description,
 * artwork URL and a short difficulty value.
 */
namespace ZALRERIO.Dto.Models.Responses.RetailResponses
{
    public class RetailPartSearchResponse
    {
        public string PartNumber { get; set; }
        public string FootNote { get; set; }
        public string SpecialNote { get; set; }
        public string Description { get; set; }
        public short Difficulty { get; set; }
        public string ArtworkUrl { get; set; }
    }
}
