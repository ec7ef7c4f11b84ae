/*
 * Declares an enum with no named values; its default is zero.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnZALRERIOVehicleWarrantyWarrantyRegistrationStatus
    {
    }
}
