/*
 * Provides two help-area role names as string constants, each value the same as its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class HelpClaimRoles : IDAPClaimRoles
    {
        public const string DesktopClientDownloadView = "DesktopClientDownloadView";
        public const string FAQView = "FAQView";
    }
}
