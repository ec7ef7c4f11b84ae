/*
 * Carries one byte array, PatternInfo, which stays null until it is set.
 */
namespace ZALRERIO.Dto.Models.Responses.DesignStudioResponses
{
    public class GetTemporaryPatternDataResponse
    {
        /// <summary>
        /// Pattern
        /// </summary>
        public byte[] PatternInfo { get; set; }
    }
}
