/*
 * Names three parent kinds for admin vehicle photos, numbered 1 to 3.
 */
namespace ZALRERIO.Dto.Common.Enums
{
    public enum EnAdminVehiclePhotoParentType
    {
        WorkOrder = 1,
        Deal = 2,
        DealershipInventory = 3
    }
}
