/*
 * Holds two agreement role names as compile-time string constants, each equal to its own
 * identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class AgreementClaimRoles : IDAPClaimRoles
    {
        public const string AgreementRequiresSaaS = "AgreementRequiresSaaS";
        public const string AgreementRequiresEULA = "AgreementRequiresEULA";
    }
}
