/*
 * Reports the outcome of a claim-back as an EnPSTErrorCode plus an integer amount.
 */
using ZALRERIO.Dto.Enums;

namespace ZALRERIO.Dto.Models.Responses.PlotSecurityTokenResponses
{
    public class ClaimBackPSTResponse
    {
        public EnPSTErrorCode PSTErrorCode { get; set; }
        public int Amount { get; set; }
    }
}
