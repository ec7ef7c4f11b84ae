/*
 * Collects report view role names as string constants, each equal to its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class ReportsClaimRoles : IDAPClaimRoles
    {
        /// <summary>
        /// These differ from the Admin-prefixed report names in ZALRERIOAdminClaimRoles, so the two
        /// sets are separate strings.
        /// </summary>
        public const string ReportCutbankView = "ReportCutbankView";
        public const string ReportPlotView = "ReportPlotView";
        public const string ReportJobView = "ReportJobView";
        public const string ReportWorkOrderView = "ReportWorkOrderView";
        public const string CRMWorkOrderDuplicateVinReportsView = "CRMWorkOrderDuplicateVinReportsView";
        public const string MyTeamReportsView = "MyTeamReportsView";
    }
}
