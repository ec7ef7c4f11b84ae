/*
 * Declares two client view role names as string constants whose values match their identifiers.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class DAPClientClaimRoles : IDAPClaimRoles
    {
        public const string PlotView = "PlotView";
        public const string NestView = "NestView";
    }
}
