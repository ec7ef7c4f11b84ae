/*
 * Reports a reallocation: a pool item id that may be null, the amount, a message and an
 * EnPSTErrorCode.
 */
using System;
using ZALRERIO.Dto.Enums;

namespace ZALRERIO.Dto.Models.Responses.PlotSecurityTokenResponses
{
    public class ReAllocatePSTResponse
    {
        public Guid? PoolItemId { get; set; }
        public decimal Amount { get; set; }
        public string Message { get; set; }
        public EnPSTErrorCode PstErrorCode { get; set; }
    }
}
