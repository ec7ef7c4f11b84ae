/*
 * Returns a Guid Id that may be null, together with a decimal Amount.
 */
using System;

namespace ZALRERIO.Dto.Models.Responses.PlotSecurityTokenResponses
{
    public class AddManualPSTResponse
    {
        public Guid? Id { get; set; }
        public decimal Amount { get; set; }
    }
}
