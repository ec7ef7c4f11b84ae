/*
 * Shared user fields, combining account details and dates with the role, subscription and customer
 * each given by id and description or name, plus a combined Name beside the first and last names.
 */
using System;

namespace ZALRERIO.Dto.Common.Models
{
    public class UserResponseCommons
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Name { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public bool Active { get; set; }
        public string Email { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime LastUpdate { get; set; }
        public string RoleDescription { get; set; }
        public int RoleId { get; set; }
        /// <summary>
        /// SubscriptionId is nullable, so a user may have none, while CustomerId is a plain int
        /// that reads 0 when unset.
        /// </summary>
        public int? SubscriptionId { get; set; }
        public string SubscriptionDescription { get; set; }
        public int CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string PhoneNumber { get; set; }
    }
}
