/*
 * Two kinds of deal that can own an outbound notification.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnOutboundNotificationOwnerType
    {
        ZALRERIODeal = 1,
        CRMDeal = 2
    }
}
