/*
 * Adds one DAPBillingMonth to BaseResponse: the month and year as integers, its id, the number of
 * days, and two flags that lock adjustments and miscuts.
 */
namespace ZALRERIO.Dto.Models.Responses.SubscriptionResponse
{
    public class DAPBillingMonthResponse : BaseResponse
    {
        /// <summary>
        ///     This is a  DAP billing results with locked status.
        /// </summary>
        public DAPBillingMonth DAPBillingMonth { get; set; }
    }

    public class DAPBillingMonth
    {
        /// <summary>
        /// BillingMonth and DaysInMonth are plain ints with no range check.
        /// </summary>
        public int BillingMonth { get; set; }
        public int BillingYear { get; set; }
        public int DapBillingMonthId { get; set; }
        public int DaysInMonth { get; set; }
        public bool LockedAdjustments { get; set; }
        public bool LockedMiscuts { get; set; }
    }
}
