/*
 * Describes an installer user: id, username, first and last name, an active flag and an optional
 * default location id.
 */
namespace ZALRERIO.Dto.Models.Responses.UserAdminResponses
{
    public class GetInstallerResponse
    {
        public int Id { get; set; }
        public int? DefaultLocationId { get; set; }
        public string Firstname { get; set; }
        public bool IsActive { get; set; }
        public string Lastname { get; set; }
        public string Username { get; set; }
    }
}
