/*
 * Holds one external sync role name, a constant string equal to its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class ExternalClaimRoles : IDAPClaimRoles
    {
        public const string ExternalEmployeeSyncEdit = "ExternalEmployeeSyncEdit";
    }
}
