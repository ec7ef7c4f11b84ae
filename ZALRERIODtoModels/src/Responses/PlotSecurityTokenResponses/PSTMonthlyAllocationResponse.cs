/*
 * Holds one monthly allocation row tying a subscription id and type id to a decimal token amount
 * and its monthly cost.
 */
namespace ZALRERIO.Dto.Models.Responses.PlotSecurityTokenResponses
{
    public class PSTMonthlyAllocationResponse
    {
        public int Id { get; set; }
        public int PSTTypeId { get; set; }
        public int SubscriptionId { get; set; }
        public decimal TokenAmount { get; set; }
        public decimal TokenMonthlyCost { get; set; }
    }
}
