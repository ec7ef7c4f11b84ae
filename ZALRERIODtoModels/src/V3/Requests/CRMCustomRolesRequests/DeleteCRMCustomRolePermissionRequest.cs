/*
 * Request body carrying a list of permission ids, with no check on its contents.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomRolesRequests
{
    public class DeleteCRMCustomRolePermissionRequest
    {
        public List<int> PermissionIds { get; set; }
    }
}
