/*
 * Lists eight campaign workflow statuses with explicit values 1 to 8. Description attributes give
 * labels to five of them, and New, Scheduled and Refunded carry none.
 */
using System.ComponentModel;

namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnCampaignWorkflowStatus
    {
        New = 1,
        Scheduled = 2,
        [Description("Work Complete - Pending Bill")]
        WorkCompletePendingBill = 3,
        [Description("Complete and Bill Submitted")]
        CompleteBillSubmitted = 4,
        /// <summary>
        /// The label reads Bill Approved-Pending Payment, so displayed text differs from the member
        /// name.
        /// </summary>
        [Description("Bill Approved-Pending Payment")]
        PendingPayment = 5,
        [Description("Payment Processed")]
        PaymentProcessed = 6,
        [Description("Pending Bill Approval")]
        PendingBillApproval = 7,
        Refunded = 8
    }
}
