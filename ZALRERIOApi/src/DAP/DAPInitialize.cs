/*
 * Defines two data shapes: an initialization response that adds one flag to the inherited fields,
 * and a print-attempt record whose identifiers are all nullable and may each be left unset.
 */
using Refit;
using System.Diagnostics.CodeAnalysis;
using ZALRERIO.Dto.Models;
using ZALRERIO.Dto.Models.Requests.DAPRequests;
using ZALRERIO.Dto.Models.Responses.DAPResponses;

namespace ZALRERIO.Api.DAP
{
    /// <inheritdoc />
    public class InitializeDAPResponse : InitializeResponse
    {
        /// <summary>
        /// IDAPClientApi.InitializeAsync returns this type, so the flag arrives with the licensing
        /// check.
        /// </summary>
        public bool isLimitedCADExperienceCustomer { get; set; }
    }

    /// <summary>
    /// Describes a print attempt to be logged.
    /// </summary>
    public class PrintEventLogRequest
    {
        public string? PartNumber { get; set; }

        public int? UserPatternId { get; set; }

        public int? VkmId { get; set; }

        public int? TemporaryPatternId { get; set; }
    }
}
