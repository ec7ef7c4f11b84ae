/*
 * Lists one user row for administration: identity and full name, subscription id and name, active
 * and login flags, role flags and a forced password change flag.
 */
using System.ComponentModel.DataAnnotations;

namespace ZALRERIO.Dto.Models.Responses.UserAdminResponses
{
    public class GetUsersResponse
    {
        public bool Active { get; set; }
        public bool AllowDAPLogin { get; set; }
        public bool ForcePasswordChangeOnNextLogin { get; set; }
        public string Fullname { get; set; }
        /// <summary>
        /// [Key] marks Id as the identifying property for DataAnnotations-aware consumers.
        /// </summary>
        [Key]
        public int Id { get; set; }
        public bool IsCustomerAdmin { get; set; }
        public bool IsInstaller { get; set; }
        public bool IsSubscriptionAdmin { get; set; }
        public int SubscriptionId { get; set; }
        public string SubscriptionName { get; set; }
        public string Username { get; set; }
    }
}
