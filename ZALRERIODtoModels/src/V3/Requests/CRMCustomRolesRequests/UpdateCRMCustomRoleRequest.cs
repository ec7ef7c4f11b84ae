/*
 * Request body with role name and description strings; neither is checked or defaulted here.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomRolesRequests
{
    public class UpdateCRMCustomRoleRequest
    {
        public string RoleName { get; set; }
        public string RoleDescription { get; set; }
    }
}
