/*
 * Lists twenty-four checkout workflow states, each with a Description label. Only the first member
 * has an explicit value, 1, and the rest count up from it: SalesOrderCreated is 5,
 * SyncVendorBillSuccessful is 13 and DealInvoiceDataManuallySet is 24. Inserting or reordering
 * members shifts every later value, so any state already stored as a number would then read back
 * as a different member.
 */
using System.ComponentModel;

namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnCheckoutWorkflowState
    {
        [Description("Payment Session Created")]
        PaymentSessionCreated = 1,
        [Description("Payment Failed")]
        PaymentFailed,
        [Description("Payment Authorized")]
        PaymentAuthorized,
        [Description("Sales Order Failed")]
        SalesOrderFailed,
        [Description("Sales Order Created")]
        SalesOrderCreated,
        [Description("Deal Failed")]
        DealFailed,
        [Description("Deal Created")]
        DealCreated,
        [Description("Sync Deal Failed")]
        SyncDealFailed,
        [Description("Sync Deal Successful")]
        SyncDealSuccessful,
        [Description("Deal Workflow Started")]
        DealWorkflowStarted,
        [Description("Deal Workflow Completed")]
        DealWorkflowCompleted,
        [Description("Sync Vendor Bill Failed")]
        SyncVendorBillFailed,
        [Description("Sync Vendor Bill Successful")]
        SyncVendorBillSuccessful,

        /// <summary>
        /// From here on, starting at 14, the members record items that were set, reset, uploaded or
        /// removed by hand.
        /// </summary>
        [Description("Sales Order Manually Set")]
        SalesOrderManuallySet,
        [Description("Vendor Bill Manually Set")]
        VendorBillManuallySet,

        [Description("Deal Images Manually Reset")]
        DealImagesManuallyReset,
        [Description("Deal Invoice Manually Reset")]
        DealInvoiceManuallyReset,
        [Description("Deal Contact Info Manually Set")]
        ContactInfoManuallySet,
        [Description("Deal Refund Date Manually Set")]
        RefundDateManuallySet,
        [Description("Deal VIN Manually Set")]
        VINManuallySet,
        [Description("Deal Images Manually Uploaded")]
        DealImagesManuallyUploaded,
        [Description("Deal Invoice Manually Uploaded")]
        DealInvoiceManuallyUploaded,
        /// <summary>
        /// The label says Photo where the member name says Image, so text taken from the
        /// Description differs from ToString.
        /// </summary>
        [Description("Deal Photo Manually Removed")]
        DealImageManuallyRemoved,
        [Description("Deal Invoice Data Manually Set")]
        DealInvoiceDataManuallySet
    }
}
