/*
 * Defines one export role name, a string constant equal to its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class ExportClaimRoles : IDAPClaimRoles
    {
        public const string CanExportDXFView = "CanExportDXFView";
    }
}
