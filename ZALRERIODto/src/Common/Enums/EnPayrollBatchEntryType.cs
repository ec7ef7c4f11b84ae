/*
 * Three payroll batch entry kinds: calculated commission, manual and adjustment.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnPayrollBatchEntryType
    {
        CommissionCalculated = 1,
        Manual = 2,
        Adjustment = 3
    }
}
