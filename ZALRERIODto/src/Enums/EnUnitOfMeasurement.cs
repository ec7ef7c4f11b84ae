/*
 * Two units of measurement with fixed values; Imperial, zero, is the default.
 */
namespace ZALRERIO.Dto.Enums
{
    public enum EnUnitOfMeasurement
    {
        Imperial = 0,
        Metric = 1
    }
}
