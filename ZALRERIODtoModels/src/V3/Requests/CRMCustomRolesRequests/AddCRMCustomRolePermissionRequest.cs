/*
 * Request body carrying a permission id and a permission level id, both plain ints.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomRolesRequests
{
    public class AddCRMCustomRolePermissionRequest
    {
        public int PermissionId { get; set; }
        public int PermissionLevelId { get; set; }
    }
}
