/*
 * Two invoice approval outcomes, numbered 1 and 2, with no zero member.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnCRMDealInvoiceApprovalType
    {
        Approved = 1,
        SentBack = 2
    }
}
