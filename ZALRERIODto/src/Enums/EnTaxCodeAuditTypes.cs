/*
 * Declares an enum with no named values; its default is zero.
 */
namespace ZALRERIO.Dto.Enums
{
    public enum EnTaxCodeAuditTypes
    {
    }
}
