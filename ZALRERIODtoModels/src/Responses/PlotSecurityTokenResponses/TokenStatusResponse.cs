/*
 * GetTokenStatusResponse wraps a list of TokenStatusResponse entries, each giving for one
 * EnPSTType whether it is enabled, its friendly name and its available credits.
 */
using System.Collections.Generic;
using ZALRERIO.Dto.Enums;

namespace ZALRERIO.Dto.Models.Responses.PlotSecurityTokenResponses
{
    public class GetTokenStatusResponse
    {
        public List<TokenStatusResponse> TokenStatuses { get; set; }
    }

    public class TokenStatusResponse
    {
        public bool PSTEnabled { get; set; }
        public EnPSTType PSTType { get; set; }
        public string PSTFriendlyName { get; set; }
        public decimal AvailableCredits { get; set; }
    }
}
