/*
 * Declares an enum with no named values; its default is zero.
 */
namespace ZALRERIO.Dto.Common.Models.Auth
{
    public enum PermissionLevel
    {
    }
}
