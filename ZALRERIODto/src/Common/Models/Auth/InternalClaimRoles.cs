/*
 * Holds two internal role names as string constants; each value is the same text as its
 * identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class InternalClaimRoles : IDAPClaimRoles
    {
        public const string InternalCustomer = "InternalCustomer";
        public const string InvoiceLocked = "InvoiceLocked";
    }
}
