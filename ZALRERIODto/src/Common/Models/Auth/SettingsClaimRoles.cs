/*
 * Lists settings-area role names as string constants, each value identical to its identifier. Most
 * areas follow a View, Create, Edit and Full naming pattern, but not every area carries all four
 * suffixes, so a name built by appending a suffix to an area name may match no constant here.
 * Being const, the values are fixed into referencing assemblies at compile time and change there
 * only on rebuild.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class SettingsClaimRoles : IDAPClaimRoles
    {
        /// <summary>
        /// UserPreferences has only an Edit name, with no View counterpart.
        /// </summary>
        public const string UserPreferencesEdit = "UserPreferencesEdit";
        /// <summary>
        /// Locations, LaborProfiles, Materials and PriceColumns each carry the complete View,
        /// Create, Edit and Full set.
        /// </summary>
        public const string LocationsView = "LocationsView";
        public const string LocationsCreate = "LocationsCreate";
        public const string LocationsEdit = "LocationsEdit";
        public const string LocationsFull = "LocationsFull";
        public const string LaborProfilesView = "LaborProfilesView";
        public const string LaborProfilesCreate = "LaborProfilesCreate";
        public const string LaborProfilesEdit = "LaborProfilesEdit";
        public const string LaborProfilesFull = "LaborProfilesFull";
        public const string MaterialsView = "MaterialsView";
        public const string MaterialsCreate = "MaterialsCreate";
        public const string MaterialsEdit = "MaterialsEdit";
        public const string MaterialsFull = "MaterialsFull";
        public const string PriceColumnsView = "PriceColumnsView";
        public const string PriceColumnsCreate = "PriceColumnsCreate";
        public const string PriceColumnsEdit = "PriceColumnsEdit";
        public const string PriceColumnsFull = "PriceColumnsFull";
        /// <summary>
        /// LocatorListings has View and Edit only; no Create or Full name exists for it.
        /// </summary>
        public const string LocatorListingsView = "LocatorListingsView";
        public const string LocatorListingsEdit = "LocatorListingsEdit";
        public const string WebConnectView = "WebConnectView";
        public const string WebConnectCreate = "WebConnectCreate";
        public const string WebConnectEdit = "WebConnectEdit";
        public const string WebConnectFull = "WebConnectFull";
        /// <summary>
        /// Users has View, Create and Edit but no Full name, unlike WebConnect just above.
        /// </summary>
        public const string UsersView = "UsersView";
        public const string UsersCreate = "UsersCreate";
        public const string UsersEdit = "UsersEdit";
        /// <summary>
        /// CRMItems and CRMWorkOrderStatuses each have all four suffixes.
        /// </summary>
        public const string CRMItemsView = "CRMItemsView";
        public const string CRMItemsCreate = "CRMItemsCreate";
        public const string CRMItemsEdit = "CRMItemsEdit";
        public const string CRMItemsFull = "CRMItemsFull";
        public const string CRMWorkOrderStatusesView = "CRMWorkOrderStatusesView";
        public const string CRMWorkOrderStatusesCreate = "CRMWorkOrderStatusesCreate";
        public const string CRMWorkOrderStatusesEdit = "CRMWorkOrderStatusesEdit";
        public const string CRMWorkOrderStatusesFull = "CRMWorkOrderStatusesFull";
        /// <summary>
        /// TechCommissionSetup likewise stops at Edit, with no Full name.
        /// </summary>
        public const string TechCommissionSetupView = "TechCommissionSetupView";
        public const string TechCommissionSetupCreate = "TechCommissionSetupCreate";
        public const string TechCommissionSetupEdit = "TechCommissionSetupEdit";
        /// <summary>
        /// LocationEmployees has View, Create and Full but no Edit name.
        /// </summary>
        public const string LocationEmployeesView = "LocationEmployeesView";
        public const string LocationEmployeesCreate = "LocationEmployeesCreate";
        public const string LocationEmployeesFull = "LocationEmployeesFull";
        /// <summary>
        /// LocationPlotRequirements, LocationDashboards and CRMWorkspaceSettings carry at most View
        /// and Edit; LocationDashboards has View alone.
        /// </summary>
        public const string LocationPlotRequirementsView = "LocationPlotRequirementsView";
        public const string LocationPlotRequirementsEdit = "LocationPlotRequirementsEdit";
        public const string LocationDashboardsView = "LocationDashboardsView";
        public const string CRMWorkspaceSettingsView = "CRMWorkspaceSettingsView";
        public const string CRMWorkspaceSettingsEdit = "CRMWorkspaceSettingsEdit";
        /// <summary>
        /// UserPermissions and CRMCustomRoles return to the full four-suffix pattern.
        /// </summary>
        public const string UserPermissionsView = "UserPermissionsView";
        public const string UserPermissionsCreate = "UserPermissionsCreate";
        public const string UserPermissionsEdit = "UserPermissionsEdit";
        public const string UserPermissionsFull = "UserPermissionsFull";
        public const string CRMCustomRolesView = "CRMCustomRolesView";
        public const string CRMCustomRolesCreate = "CRMCustomRolesCreate";
        public const string CRMCustomRolesEdit = "CRMCustomRolesEdit";
        public const string CRMCustomRolesFull = "CRMCustomRolesFull";
    }
}
