/*
 * Fields for changing a user account: names, contact details, an active flag and the role given by
 * numeric id.
 */
namespace ZALRERIO.Dto.Common.Models
{
    public class UserAccountUpdate
    {
        public string Username { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public bool Active { get; set; }
        public string Email { get; set; }
        public int RoleId { get; set; }
        public string PhoneNumber { get; set; }
    }

}
