/*
 * Two outbound notification channels, email and push, numbered 1 and 2.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnOutboundNotificationType
    {
        Email = 1,
        PushNotification = 2
    }
}
