/*
 * Adds to BaseResponse one Subscription, a flat record of a customer's subscription: status,
 * archive, trial and credit hold flags; billing customer, subsidiary and currency ids; fees and
 * minimums; cut bank settings; access plan ids; audit fields; and several date ranges.
 */
using System;

namespace ZALRERIO.Dto.Models.Responses.SubscriptionResponse
{
    public class GetSubscriptionRequest : BaseResponse
    {
        public Subscription Subscription { get; set; }
    }

    public class Subscription
    {
        public bool Active { get; set; }
        /// <summary>
        /// Several flags are bool?, so null is separate from false and consumers must choose a
        /// default for it.
        /// </summary>
        public bool? AllowInDapcutBankPurchase { get; set; }
        public bool AllowNonCuttingLogin { get; set; }
        public bool Archive { get; set; }
        public int BillingCurrencyId { get; set; }
        public int? BillingCustomerId { get; set; }
        public int? BillingSubsidiaryId { get; set; }
        public bool CannotRegisterCutBank { get; set; }
        public int CustomerId { get; set; }
        public int? CutBankSqFtAlert { get; set; }
        public string Description { get; set; }
        public bool DisableDapFriends { get; set; }
        public bool? DoesTrialChargeCutbank { get; set; }
        /// <summary>
        /// StartDate, EndDate and TrialEndDate are nullable, while TimeStart and TimeEnd are not,
        /// so those two read as DateTime.MinValue when never set.
        /// </summary>
        public DateTime? EndDate { get; set; }
        public int Id { get; set; }
        public bool IsCreditHold { get; set; }
        public bool IsTrial { get; set; }
        public bool KitBasketEnabled { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public int? LastModifiedUserId { get; set; }
        /// <summary>
        /// MonthlyFee and MonthlyMinimum are decimal, so currency amounts keep exact decimal digits
        /// without binary rounding error.
        /// </summary>
        public decimal MonthlyFee { get; set; }
        public string MonthlyFeeDescription { get; set; }
        public decimal MonthlyMinimum { get; set; }
        public int? NetSuiteInternalId { get; set; }
        public int? PartAccessFeePlanId { get; set; }
        public int? PartAccessGroupDefinitionId { get; set; }
        public int PlotManagementMethodId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? StatusDate { get; set; }
        public int? StatusUserId { get; set; }
        public string SubscriptionStatus { get; set; }
        public DateTime TimeEnd { get; set; }
        public DateTime TimeStart { get; set; }
        public DateTime? TrialEndDate { get; set; }
        public string UserPatternShareCode { get; set; }
    }
}
