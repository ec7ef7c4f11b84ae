/*
 * Request body carrying only a new permission level id, as a plain int.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomRolesRequests
{
    public class UpdateCRMCustomRolePermissionRequest
    {
        public int PermissionLevelId { get; set; }
    }
}
