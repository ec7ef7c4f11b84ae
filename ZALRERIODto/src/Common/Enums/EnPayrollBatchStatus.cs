/*
 * Three payroll batch statuses, numbered 1 to 3: Open, Locked and Paid.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnPayrollBatchStatus
    {
        Open = 1,
        Locked = 2,
        Paid = 3
    }
}
