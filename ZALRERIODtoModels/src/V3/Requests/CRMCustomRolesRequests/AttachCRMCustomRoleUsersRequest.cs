/*
 * Request body carrying a list of user ids; nothing here rejects a null or empty list.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomRolesRequests
{
    public class AttachCRMCustomRoleUsersRequest
    {
        public List<int> UserIds { get; set; }
    }
}
