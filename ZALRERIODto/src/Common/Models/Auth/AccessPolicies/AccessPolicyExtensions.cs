/*
 * Registers ASP.NET Core authorization policies whose names are string constants and whose test is
 * a role check against a private list of role names. Each public constant is produced with nameof,
 * so its value is exactly its own identifier, and the same constant is passed to AddPolicy by the
 * matching Add…Policy extension method. At authorization time, each policy's assertion walks its
 * list in order and succeeds as soon as the current principal is in any one listed role, so every
 * policy is an OR over its roles and never an AND. The Page policies guard single areas, while the
 * NavTab policies use wider lists that mostly merge several page lists with a few extra roles. A
 * policy can be requested by name only after its Add method has run on the AuthorizationOptions,
 * typically during service registration.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth.AccessPolicies
{
    /// <summary>
    /// Static so that its methods can act as extension methods on AuthorizationOptions. It holds
    /// three kinds of members: public policy-name constants, private role lists, and one
    /// registration method per constant. The constants and lists are linked only by the naming
    /// pattern, Xxx with XxxRequirements or XxxList, so adding a policy means adding all three
    /// pieces. The lists are private and nothing in the class changes them after static
    /// initialization, so each policy's role set is fixed for the life of the process.
    /// </summary>
    public static class AccessPolicyExtensions
    {
        #region Page Access Policy Constants...

        /// <summary>
        /// HomePagePageAccessPolicy name.
        /// </summary>
        public const string HomePagePageAccessPolicy = nameof(HomePagePageAccessPolicy);

        /// <summary>
        /// HomePageNavTabAccessPolicy name.
        /// </summary>
        public const string HomePageNavTabAccessPolicy = nameof(HomePageNavTabAccessPolicy);

        /// <summary>
        /// PartSearchPageAccessPolicy name.
        /// </summary>
        public const string PartSearchPageAccessPolicy = nameof(PartSearchPageAccessPolicy);

        /// <summary>
        /// FavoritePartsPageAccessPolicy name.
        /// </summary>
        public const string FavoritePartsPageAccessPolicy = nameof(FavoritePartsPageAccessPolicy);

        /// <summary>
        /// PartRevisionsPageAccessPolicy name.
        /// </summary>
        public const string PartRevisionsPageAccessPolicy = nameof(PartRevisionsPageAccessPolicy);

        /// <summary>
        /// PartsWatchListPageAccessPolicy name.
        /// </summary>
        public const string PartsWatchListPageAccessPolicy = nameof(PartsWatchListPageAccessPolicy);

        /// <summary>
        /// PartsNavTabAccessPolicy name.
        /// </summary>
        public const string PartsNavTabAccessPolicy = nameof(PartsNavTabAccessPolicy);

        /// <summary>
        /// CRMCustomersPageAccessPolicy name.
        /// </summary>
        public const string CRMCustomersPageAccessPolicy = nameof(CRMCustomersPageAccessPolicy);

        /// <summary>
        /// CRMDealsPageAccessPolicy name.
        /// </summary>
        public const string CRMDealsPageAccessPolicy = nameof(CRMDealsPageAccessPolicy);

        /// <summary>
        /// JobsPageAccessPolicy name.
        /// </summary>
        public const string JobsPageAccessPolicy = nameof(JobsPageAccessPolicy);

        /// <summary>
        /// QuotesPageAccessPolicy name.
        /// </summary>
        public const string QuotesPageAccessPolicy = nameof(QuotesPageAccessPolicy);

        /// <summary>
        /// AutoWarrantiesPageAccessPolicy name.
        /// </summary>
        public const string AutoWarrantiesPageAccessPolicy = nameof(AutoWarrantiesPageAccessPolicy);

        /// <summary>
        /// MarineWarrantiesPageAccessPolicy name.
        /// </summary>
        public const string MarineWarrantiesPageAccessPolicy = nameof(MarineWarrantiesPageAccessPolicy);

        /// <summary>
        /// AircraftWarrantiesPageAccessPolicy name.
        /// </summary>
        public const string AircraftWarrantiesPageAccessPolicy = nameof(AircraftWarrantiesPageAccessPolicy);

        /// <summary>
        /// ArchitecturalWarrantiesPageAccessPolicy name.
        /// </summary>
        public const string ArchitecturalWarrantiesPageAccessPolicy = nameof(ArchitecturalWarrantiesPageAccessPolicy);

        /// <summary>
        /// ArchitecturalCompatibilityPageAccessPolicy name.
        /// </summary>
        public const string ArchitecturalCompatibilityPageAccessPolicy = nameof(ArchitecturalCompatibilityPageAccessPolicy);

        /// <summary>
        /// CRMWorkOrdersPageAccessPolicy name.
        /// </summary>
        public const string CRMWorkOrdersPageAccessPolicy = nameof(CRMWorkOrdersPageAccessPolicy);

        /// <summary>
        /// CRMInvoicesPageAccessPolicy name.
        /// </summary>
        public const string CRMInvoicesPageAccessPolicy = nameof(CRMInvoicesPageAccessPolicy);

        /// <summary>
        /// CRMPayrollPageAccessPolicy name.
        /// </summary>
        public const string CRMPayrollPageAccessPolicy = nameof(CRMPayrollPageAccessPolicy);

        /// <summary>
        /// CRMPayrollBatchPageAccessPolicy name.
        /// </summary>
        public const string CRMPayrollBatchPageAccessPolicy = nameof(CRMPayrollBatchPageAccessPolicy);

        /// <summary>
        /// CRMPayrollBatchEntryPageAccessPolicy name.
        /// </summary>
        public const string CRMPayrollBatchEntryPageAccessPolicy = nameof(CRMPayrollBatchEntryPageAccessPolicy);

        /// <summary>
        /// CRMPricingTierPageAccessPolicy name.
        /// </summary>
        public const string CRMPricingTierPageAccessPolicy = nameof(CRMPricingTierPageAccessPolicy);

        /// <summary>
        /// CRMItemPricePageAccessPolicy name.
        /// </summary>
        public const string CRMItemPricePageAccessPolicy = nameof(CRMItemPricePageAccessPolicy);

        /// <summary>
        /// CRMItemPriceOverridePageAccessPolicy name.
        /// </summary>
        public const string CRMItemPriceOverridePageAccessPolicy = nameof(CRMItemPriceOverridePageAccessPolicy);

        /// <summary>
        /// CRMCustomerAddendumItemPageAccessPolicy name.
        /// </summary>
        public const string CRMCustomerAddendumItemPageAccessPolicy = nameof(CRMCustomerAddendumItemPageAccessPolicy);

        /// <summary>
        /// CRMCustomerAddendumTemplatePageAccessPolicy name.
        /// </summary>
        public const string CRMCustomerAddendumTemplatePageAccessPolicy = nameof(CRMCustomerAddendumTemplatePageAccessPolicy);

        /// <summary>
        /// CRMCustomerAddendumPageAccessPolicy name.
        /// </summary>
        public const string CRMCustomerAddendumPageAccessPolicy = nameof(CRMCustomerAddendumPageAccessPolicy);

        /// <summary>
        /// CRMCustomerVehicleInventoryPageAccessPolicy name.
        /// </summary>
        public const string CRMCustomerVehicleInventoryPageAccessPolicy = nameof(CRMCustomerVehicleInventoryPageAccessPolicy);

        /// <summary>
        /// CRMWorkOrderTypesPageAccessPolicy name.
        /// </summary>
        public const string CRMWorkOrderTypesPageAccessPolicy = nameof(CRMWorkOrderTypesPageAccessPolicy);

        /// <summary>
        /// CRMTaxCodesPageAccessPolicy name.
        /// </summary>
        public const string CRMTaxCodesPageAccessPolicy = nameof(CRMTaxCodesPageAccessPolicy);

        /// <summary>
        /// CRMSubsidiaryPageAccessPolicy name.
        /// </summary>
        public const string CRMSubsidiaryPageAccessPolicy = nameof(CRMSubsidiaryPageAccessPolicy);

        /// <summary>
        /// CRMNavTabAccessPolicy name.
        /// </summary>
        public const string CRMNavTabAccessPolicy = nameof(CRMNavTabAccessPolicy);

        /// <summary>
        /// DesignTasksPageAccessPolicy name.
        /// </summary>
        public const string DesignTasksPageAccessPolicy = nameof(DesignTasksPageAccessPolicy);

        /// <summary>
        /// DesignNotesPageAccessPolicy name.
        /// </summary>
        public const string DesignNotesPageAccessPolicy = nameof(DesignNotesPageAccessPolicy);

        /// <summary>
        /// DesignFeedbackPageAccessPolicy name.
        /// </summary>
        public const string DesignFeedbackPageAccessPolicy = nameof(DesignFeedbackPageAccessPolicy);

        /// <summary>
        /// TemporaryPatternsPageAccessPolicy name.
        /// </summary>
        public const string TemporaryPatternsPageAccessPolicy = nameof(TemporaryPatternsPageAccessPolicy);

        /// <summary>
        /// CoveragesPageAccessPolicy name.
        /// </summary>
        public const string CoveragesPageAccessPolicy = nameof(CoveragesPageAccessPolicy);

        /// <summary>
        /// PartCreationRulesPageAccessPolicy name.
        /// </summary>
        public const string PartCreationRulesPageAccessPolicy = nameof(PartCreationRulesPageAccessPolicy);

        /// <summary>
        /// DesignerTaskStatusesPageAccessPolicy name.
        /// </summary>
        public const string DesignerTaskStatusesPageAccessPolicy = nameof(DesignerTaskStatusesPageAccessPolicy);

        /// <summary>
        /// DesignImportsPageAccessPolicy name.
        /// </summary>
        public const string DesignImportsPageAccessPolicy = nameof(DesignImportsPageAccessPolicy);

        /// <summary>
        /// DesignerPermissionsPageAccessPolicy name.
        /// </summary>
        public const string DesignerPermissionsPageAccessPolicy = nameof(DesignerPermissionsPageAccessPolicy);

        /// <summary>
        /// DesignerNavTabAccessPolicy name.
        /// </summary>
        public const string DesignerNavTabAccessPolicy = nameof(DesignerNavTabAccessPolicy);

        /// <summary>
        /// AdminSubscriptionsPageAccessPolicy name.
        /// </summary>
        public const string AdminSubscriptionsPageAccessPolicy = nameof(AdminSubscriptionsPageAccessPolicy);

        /// <summary>
        /// AdminZALRERIOCustomersPageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIOCustomersPageAccessPolicy = nameof(AdminZALRERIOCustomersPageAccessPolicy);

        /// <summary>
        /// AdminAutoWarrantiesPageAccessPolicy name.
        /// </summary>
        public const string AdminAutoWarrantiesPageAccessPolicy = nameof(AdminAutoWarrantiesPageAccessPolicy);

        /// <summary>
        /// AdminMarineWarrantiesPageAccessPolicy name.
        /// </summary>
        public const string AdminMarineWarrantiesPageAccessPolicy = nameof(AdminMarineWarrantiesPageAccessPolicy);

        /// <summary>
        /// AdminAircraftWarrantiesPageAccessPolicy name.
        /// </summary>
        public const string AdminAircraftWarrantiesPageAccessPolicy = nameof(AdminAircraftWarrantiesPageAccessPolicy);

        /// <summary>
        /// AdminArchitecturalWarrantiesPageAccessPolicy name.
        /// </summary>
        public const string AdminArchitecturalWarrantiesPageAccessPolicy = nameof(AdminArchitecturalWarrantiesPageAccessPolicy);

        /// <summary>
        /// AdminZALRERIOCustomerBuildingPageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIOCustomerBuildingPageAccessPolicy = nameof(AdminZALRERIOCustomerBuildingPageAccessPolicy);

        /// <summary>
        /// AdminZALRERIOCustomerVehiclePageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIOCustomerVehiclePageAccessPolicy = nameof(AdminZALRERIOCustomerVehiclePageAccessPolicy);

        /// <summary>
        /// AdminZALRERIOCustomerMarinePageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIOCustomerMarinePageAccessPolicy = nameof(AdminZALRERIOCustomerMarinePageAccessPolicy);

        /// <summary>
        /// AdminZALRERIOCustomerAircraftPageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIOCustomerAircraftPageAccessPolicy = nameof(AdminZALRERIOCustomerAircraftPageAccessPolicy);

        /// <summary>
        /// AdminDealerListingsPageAccessPolicy name.
        /// </summary>
        public const string AdminDealerListingsPageAccessPolicy = nameof(AdminDealerListingsPageAccessPolicy);

        /// <summary>
        /// DAPClientUpdateChannelAdminPageAccessPolicy name.
        /// </summary>
        public const string DAPClientUpdateChannelAdminPageAccessPolicy = nameof(DAPClientUpdateChannelAdminPageAccessPolicy);

        /// <summary>
        /// AdminZALRERIOCampaignsPageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIOCampaignsPageAccessPolicy = nameof(AdminZALRERIOCampaignsPageAccessPolicy);

        /// <summary>
        /// AdminZALRERIOCampaignItemsPageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIOCampaignItemsPageAccessPolicy = nameof(AdminZALRERIOCampaignItemsPageAccessPolicy);

        /// <summary>
        /// AdminZALRERIOCampaignItemAvailabilityPageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIOCampaignItemAvailabilityPageAccessPolicy = nameof(AdminZALRERIOCampaignItemAvailabilityPageAccessPolicy);

        /// <summary>
        /// AdminZALRERIODealsPageAccessPolicy name.
        /// </summary>
        public const string AdminZALRERIODealsPageAccessPolicy = nameof(AdminZALRERIODealsPageAccessPolicy);

        /// <summary>
        /// AdminDealerLocationsPageAccessPolicy name.
        /// </summary>
        public const string AdminDealerLocationsPageAccessPolicy = nameof(AdminDealerLocationsPageAccessPolicy);

        /// <summary>
        /// AdminReferralCheckoutPageAccessPolicy name.
        /// </summary>
        public const string AdminReferralCheckoutPageAccessPolicy = nameof(AdminReferralCheckoutPageAccessPolicy);

        /// <summary>
        /// AdminTrainingPageAccessPolicy name.
        /// </summary>
        public const string AdminTrainingPageAccessPolicy = nameof(AdminTrainingPageAccessPolicy);

        /// <summary>
        /// TrainingAttendeeManagementPageAccessPolicy name.
        /// </summary>
        public const string TrainingAttendeeManagementPageAccessPolicy = nameof(TrainingAttendeeManagementPageAccessPolicy);

        /// <summary>
        /// ZALRERIOAdminNavTabAccessPolicy name.
        /// </summary>
        public const string ZALRERIOAdminNavTabAccessPolicy = nameof(ZALRERIOAdminNavTabAccessPolicy);

        /// <summary>
        /// ZALRERIOAccountDAPInvoicesPageAccessPolicy name.
        /// </summary>
        public const string ZALRERIOAccountDAPInvoicesPageAccessPolicy = nameof(ZALRERIOAccountDAPInvoicesPageAccessPolicy);

        /// <summary>
        /// ZALRERIOAccountNavTabAccessPolicy name.
        /// </summary>
        public const string ZALRERIOAccountNavTabAccessPolicy = nameof(ZALRERIOAccountNavTabAccessPolicy);

        /// <summary>
        /// LocationsPageAccessPolicy name.
        /// </summary>
        public const string LocationsPageAccessPolicy = nameof(LocationsPageAccessPolicy);

        /// <summary>
        /// LaborProfilesPageAccessPolicy name.
        /// </summary>
        public const string LaborProfilesPageAccessPolicy = nameof(LaborProfilesPageAccessPolicy);

        /// <summary>
        /// MaterialsPageAccessPolicy name.
        /// </summary>
        public const string MaterialsPageAccessPolicy = nameof(MaterialsPageAccessPolicy);

        /// <summary>
        /// PriceColumnsPageAccessPolicy name.
        /// </summary>
        public const string PriceColumnsPageAccessPolicy = nameof(PriceColumnsPageAccessPolicy);

        /// <summary>
        /// LocatorListingsPageAccessPolicy name.
        /// </summary>
        public const string LocatorListingsPageAccessPolicy = nameof(LocatorListingsPageAccessPolicy);

        /// <summary>
        /// WebConnectPageAccessPolicy name.
        /// </summary>
        public const string WebConnectPageAccessPolicy = nameof(WebConnectPageAccessPolicy);

        /// <summary>
        /// UsersPageAccessPolicy name.
        /// </summary>
        public const string UsersPageAccessPolicy = nameof(UsersPageAccessPolicy);

        /// <summary>
        /// CRMItemsPageAccessPolicy name.
        /// </summary>
        public const string CRMItemsPageAccessPolicy = nameof(CRMItemsPageAccessPolicy);

        /// <summary>
        /// CRMWorkOrderStatusesPageAccessPolicy name.
        /// </summary>
        public const string CRMWorkOrderStatusesPageAccessPolicy = nameof(CRMWorkOrderStatusesPageAccessPolicy);

        /// <summary>
        /// TechCommissionSetupPageAccessPolicy name.
        /// </summary>
        public const string TechCommissionSetupPageAccessPolicy = nameof(TechCommissionSetupPageAccessPolicy);

        /// <summary>
        /// LocationEmployeesPageAccessPolicy name.
        /// </summary>
        public const string LocationEmployeesPageAccessPolicy = nameof(LocationEmployeesPageAccessPolicy);

        /// <summary>
        /// LocationPlotRequirementsPageAccessPolicy name.
        /// </summary>
        public const string LocationPlotRequirementsPageAccessPolicy = nameof(LocationPlotRequirementsPageAccessPolicy);

        /// <summary>
        /// CRMWorkspaceSettingsPageAccessPolicy name.
        /// </summary>
        public const string CRMWorkspaceSettingsPageAccessPolicy = nameof(CRMWorkspaceSettingsPageAccessPolicy);

        /// <summary>
        /// UserPermissionsPageAccessPolicy name.
        /// </summary>
        public const string UserPermissionsPageAccessPolicy = nameof(UserPermissionsPageAccessPolicy);

        /// <summary>
        /// CRMCustomRolesPageAccessPolicy name.
        /// </summary>
        public const string CRMCustomRolesPageAccessPolicy = nameof(CRMCustomRolesPageAccessPolicy);

        /// <summary>
        /// SettingsNavTabAccessPolicy name.
        /// </summary>
        public const string SettingsNavTabAccessPolicy = nameof(SettingsNavTabAccessPolicy);

        /// <summary>
        /// ShopNavTabAccessPolicy name.
        /// </summary>
        public const string ShopNavTabAccessPolicy = nameof(ShopNavTabAccessPolicy);

        /// <summary>
        /// DAPFriendsPageAccessPolicy name.
        /// </summary>
        public const string DAPFriendsPageAccessPolicy = nameof(DAPFriendsPageAccessPolicy);

        /// <summary>
        /// FilmInventoryPageAccessPolicy name.
        /// </summary>
        public const string FilmInventoryPageAccessPolicy = nameof(FilmInventoryPageAccessPolicy);

        /// <summary>
        /// AccountingSyncPageAccessPolicy name.
        /// </summary>
        public const string AccountingSyncPageAccessPolicy = nameof(AccountingSyncPageAccessPolicy);

        /// <summary>
        /// FilmToGlassPageAccessPolicy name.
        /// </summary>
        public const string FilmToGlassPageAccessPolicy = nameof(FilmToGlassPageAccessPolicy);

        /// <summary>
        /// ToolsNavTabAccessPolicy name.
        /// </summary>
        public const string ToolsNavTabAccessPolicy = nameof(ToolsNavTabAccessPolicy);

        /// <summary>
        /// ReportsNavTabAccessPolicy name.
        /// </summary>
        public const string ReportsNavTabAccessPolicy = nameof(ReportsNavTabAccessPolicy);

        /// <summary>
        /// HelpNavTabAccessPolicy name.
        /// </summary>
        public const string HelpNavTabAccessPolicy = nameof(HelpNavTabAccessPolicy);

        /// <summary>
        /// InternalNavTabAccessPolicy name.
        /// </summary>
        public const string InternalNavTabAccessPolicy = nameof(InternalNavTabAccessPolicy);

        /// <summary>
        /// DAPClientNavTabAccessPolicy name.
        /// </summary>
        public const string DAPClientNavTabAccessPolicy = nameof(DAPClientNavTabAccessPolicy);

        /// <summary>
        /// DAPClientProductionPartNavTabAccessPolicy name.
        /// </summary>
        public const string DAPClientProductionPartNavTabAccessPolicy = nameof(DAPClientProductionPartNavTabAccessPolicy);

        /// <summary>
        /// DAPClientUserPatternNavTabAccessPolicy name.
        /// </summary>
        public const string DAPClientUserPatternNavTabAccessPolicy = nameof(DAPClientUserPatternNavTabAccessPolicy);

        /// <summary>
        /// AgreementNavTabAccessPolicy name.
        /// </summary>
        public const string AgreementNavTabAccessPolicy = nameof(AgreementNavTabAccessPolicy);

        #endregion Page Access Policy Constants...

        #region Page Access Policy Requirements Lists...

        /// <summary>
        /// HomePagePageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> HomePagePageAccessPolicyRequirements = new List<string>
        {
"HomePageView", "HomePageCreate", "HomePageEdit", "HomePageFull"        };

        /// <summary>
        /// HomePageNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> HomePageNavTabAccessPolicyList = new List<string>
        {
"HomePageView", "HomePageCreate", "HomePageEdit", "HomePageFull"        };

        /// <summary>
        /// PartSearchPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> PartSearchPageAccessPolicyRequirements = new List<string>
        {
"PartSearchView", "PartSearchFull"        };

        /// <summary>
        /// FavoritePartsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> FavoritePartsPageAccessPolicyRequirements = new List<string>
        {
"FavoritePartsView", "FavoritePartsFull"        };

        /// <summary>
        /// PartRevisionsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> PartRevisionsPageAccessPolicyRequirements = new List<string>
        {
"PartRevisionsView", "PartRevisionsCreate", "PartRevisionsEdit", "PartRevisionsFull"        };

        /// <summary>
        /// PartsWatchListPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> PartsWatchListPageAccessPolicyRequirements = new List<string>
        {
"PartsWatchListView", "PartsWatchListCreate", "PartsWatchListFull"        };

        /// <summary>
        /// PartsNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> PartsNavTabAccessPolicyList = new List<string>
        {
"PartSearchView", "PartSearchFull", "FavoritePartsView", "FavoritePartsFull", "PartRevisionsView", "PartRevisionsCreate", "PartRevisionsEdit", "PartRevisionsFull", "RecentlyAddedPartsView", "RecentlyAccessedPartsView", "PartsWatchListView", "PartsWatchListCreate", "PartsWatchListFull", "CatalogView", "KittingPartRevisionsView"        };

        /// <summary>
        /// CRMCustomersPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMCustomersPageAccessPolicyRequirements = new List<string>
        {
"CRMCustomersView", "CRMCustomersCreate", "CRMCustomersEdit", "CRMCustomersFull"        };

        /// <summary>
        /// CRMDealsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMDealsPageAccessPolicyRequirements = new List<string>
        {
"CRMDealsView", "CRMDealsCreate", "CRMDealsEdit"        };

        /// <summary>
        /// JobsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> JobsPageAccessPolicyRequirements = new List<string>
        {
"JobsView", "JobsCreate", "JobsEdit", "JobsFull"        };

        /// <summary>
        /// QuotesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> QuotesPageAccessPolicyRequirements = new List<string>
        {
"QuotesView", "QuotesCreate", "QuotesEdit"        };

        /// <summary>
        /// AutoWarrantiesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AutoWarrantiesPageAccessPolicyRequirements = new List<string>
        {
"AutoWarrantiesView", "AutoWarrantiesCreate", "AutoWarrantiesEdit"        };

        /// <summary>
        /// MarineWarrantiesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> MarineWarrantiesPageAccessPolicyRequirements = new List<string>
        {
"MarineWarrantiesView", "MarineWarrantiesCreate", "MarineWarrantiesEdit"        };

        /// <summary>
        /// AircraftWarrantiesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AircraftWarrantiesPageAccessPolicyRequirements = new List<string>
        {
"AircraftWarrantiesView", "AircraftWarrantiesCreate", "AircraftWarrantiesEdit"        };

        /// <summary>
        /// ArchitecturalWarrantiesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> ArchitecturalWarrantiesPageAccessPolicyRequirements = new List<string>
        {
"ArchitecturalWarrantiesView", "ArchitecturalWarrantiesCreate", "ArchitecturalWarrantiesEdit"        };

        /// <summary>
        /// ArchitecturalCompatibilityPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> ArchitecturalCompatibilityPageAccessPolicyRequirements = new List<string>
        {
"ArchitecturalCompatibilityView", "ArchitecturalCompatibilityCreate", "ArchitecturalCompatibilityEdit"        };

        /// <summary>
        /// CRMWorkOrdersPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMWorkOrdersPageAccessPolicyRequirements = new List<string>
        {
"CRMWorkOrdersView", "CRMWorkOrdersCreate", "CRMWorkOrdersEdit", "CRMWorkOrdersFull"        };

        /// <summary>
        /// CRMInvoicesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMInvoicesPageAccessPolicyRequirements = new List<string>
        {
"CRMInvoicesView", "CRMInvoicesCreate", "CRMInvoicesEdit", "CRMInvoicesFull"        };

        /// <summary>
        /// CRMPayrollPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMPayrollPageAccessPolicyRequirements = new List<string>
        {
"CRMPayrollView", "CRMPayrollCreate", "CRMPayrollEdit", "CRMPayrollFull"        };

        /// <summary>
        /// CRMPayrollBatchPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMPayrollBatchPageAccessPolicyRequirements = new List<string>
        {
"CRMPayrollBatchView", "CRMPayrollBatchCreate", "CRMPayrollBatchEdit", "CRMPayrollBatchFull"        };

        /// <summary>
        /// CRMPayrollBatchEntryPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMPayrollBatchEntryPageAccessPolicyRequirements = new List<string>
        {
"CRMPayrollBatchEntryView", "CRMPayrollBatchEntryCreate", "CRMPayrollBatchEntryEdit", "CRMPayrollBatchEntryFull"        };

        /// <summary>
        /// CRMPricingTierPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMPricingTierPageAccessPolicyRequirements = new List<string>
        {
"CRMPricingTierView", "CRMPricingTierCreate", "CRMPricingTierEdit", "CRMPricingTierFull"        };

        /// <summary>
        /// CRMItemPricePageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMItemPricePageAccessPolicyRequirements = new List<string>
        {
"CRMItemPriceView", "CRMItemPriceEdit"        };

        /// <summary>
        /// CRMItemPriceOverridePageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMItemPriceOverridePageAccessPolicyRequirements = new List<string>
        {
"CRMItemPriceOverrideView", "CRMItemPriceOverrideCreate", "CRMItemPriceOverrideEdit", "CRMItemPriceOverrideFull"        };

        /// <summary>
        /// CRMCustomerAddendumItemPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMCustomerAddendumItemPageAccessPolicyRequirements = new List<string>
        {
"CRMCustomerAddendumItemView", "CRMCustomerAddendumItemCreate", "CRMCustomerAddendumItemEdit", "CRMCustomerAddendumItemFull"        };

        /// <summary>
        /// CRMCustomerAddendumTemplatePageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMCustomerAddendumTemplatePageAccessPolicyRequirements = new List<string>
        {
"CRMCustomerAddendumTemplateView", "CRMCustomerAddendumTemplateCreate", "CRMCustomerAddendumTemplateEdit", "CRMCustomerAddendumTemplateFull"        };

        /// <summary>
        /// CRMCustomerAddendumPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMCustomerAddendumPageAccessPolicyRequirements = new List<string>
        {
"CRMCustomerAddendumView", "CRMCustomerAddendumCreate", "CRMCustomerAddendumEdit", "CRMCustomerAddendumFull"        };

        /// <summary>
        /// CRMCustomerVehicleInventoryPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMCustomerVehicleInventoryPageAccessPolicyRequirements = new List<string>
        {
"CRMCustomerVehicleInventoryView", "CRMCustomerVehicleInventoryCreate", "CRMCustomerVehicleInventoryEdit", "CRMCustomerVehicleInventoryFull"        };

        /// <summary>
        /// CRMWorkOrderTypesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMWorkOrderTypesPageAccessPolicyRequirements = new List<string>
        {
"CRMWorkOrderTypesView", "CRMWorkOrderTypesCreate", "CRMWorkOrderTypesEdit", "CRMWorkOrderTypesFull"        };

        /// <summary>
        /// CRMTaxCodesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMTaxCodesPageAccessPolicyRequirements = new List<string>
        {
"CRMTaxCodesView", "CRMTaxCodesCreate", "CRMTaxCodesEdit", "CRMTaxCodesFull"        };

        /// <summary>
        /// CRMSubsidiaryPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMSubsidiaryPageAccessPolicyRequirements = new List<string>
        {
"CRMSubsidiaryView", "CRMSubsidiaryCreate", "CRMSubsidiaryEdit", "CRMSubsidiaryFull"        };

        /// <summary>
        /// CRMNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> CRMNavTabAccessPolicyList = new List<string>
        {
"CRMCustomersView", "CRMCustomersCreate", "CRMCustomersEdit", "CRMCustomersFull", "CRMDealsView", "CRMDealsCreate", "CRMDealsEdit", "JobsView", "JobsCreate", "JobsEdit", "JobsFull", "JobsDashboardView", "QuotesView", "QuotesCreate", "QuotesEdit", "AutoWarrantiesView", "AutoWarrantiesCreate", "AutoWarrantiesEdit", "MarineWarrantiesView", "MarineWarrantiesCreate", "MarineWarrantiesEdit", "AircraftWarrantiesView", "AircraftWarrantiesCreate", "AircraftWarrantiesEdit", "ArchitecturalWarrantiesView", "ArchitecturalWarrantiesCreate", "ArchitecturalWarrantiesEdit", "ArchitecturalCompatibilityView", "ArchitecturalCompatibilityCreate", "ArchitecturalCompatibilityEdit", "CRMWorkOrdersView", "CRMWorkOrdersCreate", "CRMWorkOrdersEdit", "CRMWorkOrdersFull", "CRMInvoicesView", "CRMInvoicesCreate", "CRMInvoicesEdit", "CRMInvoicesFull", "CRMPayrollView", "CRMPayrollCreate", "CRMPayrollEdit", "CRMPayrollFull", "CRMPayrollBatchView", "CRMPayrollBatchCreate", "CRMPayrollBatchEdit", "CRMPayrollBatchFull", "CRMCommissionMyPayView", "CRMCommissionMyTeamPayView", "CRMPayrollBatchEntryView", "CRMPayrollBatchEntryCreate", "CRMPayrollBatchEntryEdit", "CRMPayrollBatchEntryFull", "CRMPricingTierView", "CRMPricingTierCreate", "CRMPricingTierEdit", "CRMPricingTierFull", "CRMItemPriceView", "CRMItemPriceEdit", "CRMItemPriceOverrideView", "CRMItemPriceOverrideCreate", "CRMItemPriceOverrideEdit", "CRMItemPriceOverrideFull", "CRMCustomerAddendumItemView", "CRMCustomerAddendumItemCreate", "CRMCustomerAddendumItemEdit", "CRMCustomerAddendumItemFull", "CRMCustomerAddendumTemplateView", "CRMCustomerAddendumTemplateCreate", "CRMCustomerAddendumTemplateEdit", "CRMCustomerAddendumTemplateFull", "CRMCustomerAddendumView", "CRMCustomerAddendumCreate", "CRMCustomerAddendumEdit", "CRMCustomerAddendumFull", "CRMDealershipInventoryView", "CRMCustomerVehicleInventoryView", "CRMCustomerVehicleInventoryCreate", "CRMCustomerVehicleInventoryEdit", "CRMCustomerVehicleInventoryFull", "CRMWorkOrderTypesView", "CRMWorkOrderTypesCreate", "CRMWorkOrderTypesEdit", "CRMWorkOrderTypesFull", "CRMPendingBillsView", "CRMTaxCodesView", "CRMTaxCodesCreate", "CRMTaxCodesEdit", "CRMTaxCodesFull", "CRMSubsidiaryView", "CRMSubsidiaryCreate", "CRMSubsidiaryEdit", "CRMSubsidiaryFull"        };

        /// <summary>
        /// DesignTasksPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> DesignTasksPageAccessPolicyRequirements = new List<string>
        {
"DesignTasksView", "DesignTasksCreate", "DesignTasksEdit", "DesignTasksFull"        };

        /// <summary>
        /// DesignNotesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> DesignNotesPageAccessPolicyRequirements = new List<string>
        {
"DesignNotesView", "DesignNotesCreate", "DesignNotesEdit", "DesignNotesFull"        };

        /// <summary>
        /// DesignFeedbackPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> DesignFeedbackPageAccessPolicyRequirements = new List<string>
        {
"DesignFeedbackView", "DesignFeedbackCreate", "DesignFeedbackEdit", "DesignFeedbackFull"        };

        /// <summary>
        /// TemporaryPatternsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> TemporaryPatternsPageAccessPolicyRequirements = new List<string>
        {
"TemporaryPatternsView", "TemporaryPatternsCreate", "TemporaryPatternsEdit", "TemporaryPatternsFull"        };

        /// <summary>
        /// CoveragesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CoveragesPageAccessPolicyRequirements = new List<string>
        {
"CoveragesView", "CoveragesCreate", "CoveragesEdit", "CoveragesFull"        };

        /// <summary>
        /// PartCreationRulesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> PartCreationRulesPageAccessPolicyRequirements = new List<string>
        {
"PartCreationRulesView", "PartCreationRulesCreate", "PartCreationRulesEdit", "PartCreationRulesFull"        };

        /// <summary>
        /// DesignerTaskStatusesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> DesignerTaskStatusesPageAccessPolicyRequirements = new List<string>
        {
"DesignerTaskStatusesView", "DesignerTaskStatusesCreate", "DesignerTaskStatusesEdit", "DesignerTaskStatusesFull"        };

        /// <summary>
        /// DesignImportsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> DesignImportsPageAccessPolicyRequirements = new List<string>
        {
"DesignImportsView", "DesignImportsFull"        };

        /// <summary>
        /// DesignerPermissionsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> DesignerPermissionsPageAccessPolicyRequirements = new List<string>
        {
"DesignerPermissionsView", "DesignerPermissionsCreate", "DesignerPermissionsEdit", "DesignerPermissionsFull"        };

        /// <summary>
        /// DesignerNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> DesignerNavTabAccessPolicyList = new List<string>
        {
"DesignEditorView", "DesignTasksView", "DesignTasksCreate", "DesignTasksEdit", "DesignTasksFull", "DesignNotesView", "DesignNotesCreate", "DesignNotesEdit", "DesignNotesFull", "DesignTwinPatternCreate", "DesignFeedbackView", "DesignFeedbackCreate", "DesignFeedbackEdit", "DesignFeedbackFull", "TemporaryPatternsView", "TemporaryPatternsCreate", "TemporaryPatternsEdit", "TemporaryPatternsFull", "CoveragesView", "CoveragesCreate", "CoveragesEdit", "CoveragesFull", "PartCreationRulesView", "PartCreationRulesCreate", "PartCreationRulesEdit", "PartCreationRulesFull", "DesignerTaskStatusesView", "DesignerTaskStatusesCreate", "DesignerTaskStatusesEdit", "DesignerTaskStatusesFull", "DesignImportsView", "DesignImportsFull", "DesignerPermissionsView", "DesignerPermissionsCreate", "DesignerPermissionsEdit", "DesignerPermissionsFull"        };

        /// <summary>
        /// AdminSubscriptionsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminSubscriptionsPageAccessPolicyRequirements = new List<string>
        {
"AdminSubscriptionsView", "AdminSubscriptionsCreate", "AdminSubscriptionsEdit"        };

        /// <summary>
        /// AdminZALRERIOCustomersPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIOCustomersPageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIOCustomersView", "AdminZALRERIOCustomersCreate", "AdminZALRERIOCustomersEdit", "AdminZALRERIOCustomersFull"        };

        /// <summary>
        /// AdminAutoWarrantiesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminAutoWarrantiesPageAccessPolicyRequirements = new List<string>
        {
"AdminAutoWarrantiesView", "AdminAutoWarrantiesEdit", "AdminAutoWarrantiesFull"        };

        /// <summary>
        /// AdminMarineWarrantiesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminMarineWarrantiesPageAccessPolicyRequirements = new List<string>
        {
"AdminMarineWarrantiesView", "AdminMarineWarrantiesEdit"        };

        /// <summary>
        /// AdminAircraftWarrantiesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminAircraftWarrantiesPageAccessPolicyRequirements = new List<string>
        {
"AdminAircraftWarrantiesView", "AdminAircraftWarrantiesEdit"        };

        /// <summary>
        /// AdminArchitecturalWarrantiesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminArchitecturalWarrantiesPageAccessPolicyRequirements = new List<string>
        {
"AdminArchitecturalWarrantiesView", "AdminArchitecturalWarrantiesEdit"        };

        /// <summary>
        /// AdminZALRERIOCustomerBuildingPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIOCustomerBuildingPageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIOCustomerBuildingView", "AdminZALRERIOCustomerBuildingCreate", "AdminZALRERIOCustomerBuildingEdit"        };

        /// <summary>
        /// AdminZALRERIOCustomerVehiclePageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIOCustomerVehiclePageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIOCustomerVehicleView", "AdminZALRERIOCustomerVehicleCreate", "AdminZALRERIOCustomerVehicleEdit"        };

        /// <summary>
        /// AdminZALRERIOCustomerMarinePageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIOCustomerMarinePageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIOCustomerMarineView", "AdminZALRERIOCustomerMarineCreate", "AdminZALRERIOCustomerMarineEdit"        };

        /// <summary>
        /// AdminZALRERIOCustomerAircraftPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIOCustomerAircraftPageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIOCustomerAircraftView", "AdminZALRERIOCustomerAircraftCreate", "AdminZALRERIOCustomerAircraftEdit"        };

        /// <summary>
        /// AdminDealerListingsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminDealerListingsPageAccessPolicyRequirements = new List<string>
        {
"AdminDealerListingsView", "AdminDealerListingsCreate", "AdminDealerListingsEdit", "AdminDealerListingsFull"        };

        /// <summary>
        /// DAPClientUpdateChannelAdminPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> DAPClientUpdateChannelAdminPageAccessPolicyRequirements = new List<string>
        {
"DAPClientUpdateChannelAdminView", "DAPClientUpdateChannelAdminEdit"        };

        /// <summary>
        /// AdminZALRERIOCampaignsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIOCampaignsPageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIOCampaignsView", "AdminZALRERIOCampaignsCreate", "AdminZALRERIOCampaignsEdit"        };

        /// <summary>
        /// AdminZALRERIOCampaignItemsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIOCampaignItemsPageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIOCampaignItemsView", "AdminZALRERIOCampaignItemsCreate", "AdminZALRERIOCampaignItemsEdit"        };

        /// <summary>
        /// AdminZALRERIOCampaignItemAvailabilityPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIOCampaignItemAvailabilityPageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIOCampaignItemAvailabilityView", "AdminZALRERIOCampaignItemAvailabilityCreate", "AdminZALRERIOCampaignItemAvailabilityEdit", "AdminZALRERIOCampaignItemAvailabilityFull"        };

        /// <summary>
        /// AdminZALRERIODealsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminZALRERIODealsPageAccessPolicyRequirements = new List<string>
        {
"AdminZALRERIODealsView", "AdminZALRERIODealsCreate", "AdminZALRERIODealsEdit"        };

        /// <summary>
        /// AdminDealerLocationsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminDealerLocationsPageAccessPolicyRequirements = new List<string>
        {
"AdminDealerLocationsView", "AdminDealerLocationsCreate", "AdminDealerLocationsEdit"        };

        /// <summary>
        /// AdminReferralCheckoutPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminReferralCheckoutPageAccessPolicyRequirements = new List<string>
        {
"AdminReferralCheckoutView", "AdminReferralCheckoutEdit"        };

        /// <summary>
        /// AdminTrainingPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AdminTrainingPageAccessPolicyRequirements = new List<string>
        {
"AdminTrainingView", "AdminTrainingCreate", "AdminTrainingEdit", "AdminTrainingFull"        };

        /// <summary>
        /// TrainingAttendeeManagementPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> TrainingAttendeeManagementPageAccessPolicyRequirements = new List<string>
        {
"TrainingAttendeeManagementView", "TrainingAttendeeManagementCreate", "TrainingAttendeeManagementEdit", "TrainingAttendeeManagementFull"        };

        /// <summary>
        /// ZALRERIOAdminNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> ZALRERIOAdminNavTabAccessPolicyList = new List<string>
        {
"AdminSubscriptionsView", "AdminSubscriptionsCreate", "AdminSubscriptionsEdit", "AdminZALRERIOCustomersView", "AdminZALRERIOCustomersCreate", "AdminZALRERIOCustomersEdit", "AdminZALRERIOCustomersFull", "ImpersonateUsersFull", "AdminAutoWarrantiesView", "AdminAutoWarrantiesEdit", "AdminAutoWarrantiesFull", "AdminMarineWarrantiesView", "AdminMarineWarrantiesEdit", "AdminAircraftWarrantiesView", "AdminAircraftWarrantiesEdit", "AdminArchitecturalWarrantiesView", "AdminArchitecturalWarrantiesEdit", "AdminZALRERIOCustomerBuildingView", "AdminZALRERIOCustomerBuildingCreate", "AdminZALRERIOCustomerBuildingEdit", "AdminZALRERIOCustomerVehicleView", "AdminZALRERIOCustomerVehicleCreate", "AdminZALRERIOCustomerVehicleEdit", "AdminZALRERIOCustomerMarineView", "AdminZALRERIOCustomerMarineCreate", "AdminZALRERIOCustomerMarineEdit", "AdminZALRERIOCustomerAircraftView", "AdminZALRERIOCustomerAircraftCreate", "AdminZALRERIOCustomerAircraftEdit", "AdminDealerListingsView", "AdminDealerListingsCreate", "AdminDealerListingsEdit", "AdminDealerListingsFull", "AdminDealerListingApprovalsFull", "DAPClientUpdateChannelAdminView", "DAPClientUpdateChannelAdminEdit", "AdminReportCutbankView", "AdminReportPlotView", "AdminZALRERIOCampaignsView", "AdminZALRERIOCampaignsCreate", "AdminZALRERIOCampaignsEdit", "AdminZALRERIOCampaignItemsView", "AdminZALRERIOCampaignItemsCreate", "AdminZALRERIOCampaignItemsEdit", "AdminZALRERIOCampaignItemAvailabilityView", "AdminZALRERIOCampaignItemAvailabilityCreate", "AdminZALRERIOCampaignItemAvailabilityEdit", "AdminZALRERIOCampaignItemAvailabilityFull", "AdminZALRERIODealsView", "AdminZALRERIODealsCreate", "AdminZALRERIODealsEdit", "AdminDealerLocationsView", "AdminDealerLocationsCreate", "AdminDealerLocationsEdit", "AdminDealerListingVendorIdEdit", "AdminOutboundNotificationsView", "AdminZALRERIOVehicleView", "AdminReferralCheckoutView", "AdminReferralCheckoutEdit", "AdminTrainingView", "AdminTrainingCreate", "AdminTrainingEdit", "AdminTrainingFull", "AdminTrainingVideoView", "TrainingAttendeeManagementView", "TrainingAttendeeManagementCreate", "TrainingAttendeeManagementEdit", "TrainingAttendeeManagementFull"        };

        /// <summary>
        /// ZALRERIOAccountDAPInvoicesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> ZALRERIOAccountDAPInvoicesPageAccessPolicyRequirements = new List<string>
        {
"ZALRERIOAccountDAPInvoicesView", "ZALRERIOAccountDAPInvoicesFull"        };

        /// <summary>
        /// ZALRERIOAccountNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> ZALRERIOAccountNavTabAccessPolicyList = new List<string>
        {
"ZALRERIOAccountTransactionsView", "ZALRERIOAccountMakePaymentView", "ZALRERIOAccountInvoicesView", "ZALRERIOAccountDAPInvoicesView", "ZALRERIOAccountDAPInvoicesFull"        };

        /// <summary>
        /// LocationsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> LocationsPageAccessPolicyRequirements = new List<string>
        {
"LocationsView", "LocationsCreate", "LocationsEdit", "LocationsFull"        };

        /// <summary>
        /// LaborProfilesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> LaborProfilesPageAccessPolicyRequirements = new List<string>
        {
"LaborProfilesView", "LaborProfilesCreate", "LaborProfilesEdit", "LaborProfilesFull"        };

        /// <summary>
        /// MaterialsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> MaterialsPageAccessPolicyRequirements = new List<string>
        {
"MaterialsView", "MaterialsCreate", "MaterialsEdit", "MaterialsFull"        };

        /// <summary>
        /// PriceColumnsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> PriceColumnsPageAccessPolicyRequirements = new List<string>
        {
"PriceColumnsView", "PriceColumnsCreate", "PriceColumnsEdit", "PriceColumnsFull"        };

        /// <summary>
        /// LocatorListingsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> LocatorListingsPageAccessPolicyRequirements = new List<string>
        {
"LocatorListingsView", "LocatorListingsEdit"        };

        /// <summary>
        /// WebConnectPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> WebConnectPageAccessPolicyRequirements = new List<string>
        {
"WebConnectView", "WebConnectCreate", "WebConnectEdit", "WebConnectFull"        };

        /// <summary>
        /// UsersPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> UsersPageAccessPolicyRequirements = new List<string>
        {
"UsersView", "UsersCreate", "UsersEdit"        };

        /// <summary>
        /// CRMItemsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMItemsPageAccessPolicyRequirements = new List<string>
        {
"CRMItemsView", "CRMItemsCreate", "CRMItemsEdit", "CRMItemsFull"        };

        /// <summary>
        /// CRMWorkOrderStatusesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMWorkOrderStatusesPageAccessPolicyRequirements = new List<string>
        {
"CRMWorkOrderStatusesView", "CRMWorkOrderStatusesCreate", "CRMWorkOrderStatusesEdit", "CRMWorkOrderStatusesFull"        };

        /// <summary>
        /// TechCommissionSetupPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> TechCommissionSetupPageAccessPolicyRequirements = new List<string>
        {
"TechCommissionSetupView", "TechCommissionSetupCreate", "TechCommissionSetupEdit"        };

        /// <summary>
        /// LocationEmployeesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> LocationEmployeesPageAccessPolicyRequirements = new List<string>
        {
"LocationEmployeesView", "LocationEmployeesCreate", "LocationEmployeesFull"        };

        /// <summary>
        /// LocationPlotRequirementsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> LocationPlotRequirementsPageAccessPolicyRequirements = new List<string>
        {
"LocationPlotRequirementsView", "LocationPlotRequirementsEdit"        };

        /// <summary>
        /// CRMWorkspaceSettingsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMWorkspaceSettingsPageAccessPolicyRequirements = new List<string>
        {
"CRMWorkspaceSettingsView", "CRMWorkspaceSettingsEdit"        };

        /// <summary>
        /// UserPermissionsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> UserPermissionsPageAccessPolicyRequirements = new List<string>
        {
"UserPermissionsView", "UserPermissionsCreate", "UserPermissionsEdit", "UserPermissionsFull"        };

        /// <summary>
        /// CRMCustomRolesPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> CRMCustomRolesPageAccessPolicyRequirements = new List<string>
        {
"CRMCustomRolesView", "CRMCustomRolesCreate", "CRMCustomRolesEdit", "CRMCustomRolesFull"        };

        /// <summary>
        /// SettingsNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> SettingsNavTabAccessPolicyList = new List<string>
        {
"UserPreferencesEdit", "LocationsView", "LocationsCreate", "LocationsEdit", "LocationsFull", "LaborProfilesView", "LaborProfilesCreate", "LaborProfilesEdit", "LaborProfilesFull", "MaterialsView", "MaterialsCreate", "MaterialsEdit", "MaterialsFull", "PriceColumnsView", "PriceColumnsCreate", "PriceColumnsEdit", "PriceColumnsFull", "LocatorListingsView", "LocatorListingsEdit", "WebConnectView", "WebConnectCreate", "WebConnectEdit", "WebConnectFull", "UsersView", "UsersCreate", "UsersEdit", "CRMItemsView", "CRMItemsCreate", "CRMItemsEdit", "CRMItemsFull", "CRMWorkOrderStatusesView", "CRMWorkOrderStatusesCreate", "CRMWorkOrderStatusesEdit", "CRMWorkOrderStatusesFull", "TechCommissionSetupView", "TechCommissionSetupCreate", "TechCommissionSetupEdit", "LocationEmployeesView", "LocationEmployeesCreate", "LocationEmployeesFull", "LocationPlotRequirementsView", "LocationPlotRequirementsEdit", "LocationDashboardsView", "CRMWorkspaceSettingsView", "CRMWorkspaceSettingsEdit", "UserPermissionsView", "UserPermissionsCreate", "UserPermissionsEdit", "UserPermissionsFull", "CRMCustomRolesView", "CRMCustomRolesCreate", "CRMCustomRolesEdit", "CRMCustomRolesFull"        };

        /// <summary>
        /// ShopNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> ShopNavTabAccessPolicyList = new List<string>
        {
"ShopView", "ShopAddToCartFull", "ShopCartApproverFull", "ShopCheckoutFull"        };

        /// <summary>
        /// DAPFriendsPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> DAPFriendsPageAccessPolicyRequirements = new List<string>
        {
"DAPFriendsView", "DAPFriendsCreate", "DAPFriendsFull"        };

        /// <summary>
        /// FilmInventoryPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> FilmInventoryPageAccessPolicyRequirements = new List<string>
        {
"FilmInventoryView", "FilmInventoryCreate", "FilmInventoryEdit", "FilmInventoryFull"        };

        /// <summary>
        /// AccountingSyncPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> AccountingSyncPageAccessPolicyRequirements = new List<string>
        {
"AccountingSyncView", "AccountingSyncCreate"        };

        /// <summary>
        /// FilmToGlassPageAccessPolicyRequirements list.
        /// </summary>
        private static List<string> FilmToGlassPageAccessPolicyRequirements = new List<string>
        {
"FilmToGlassView", "FilmToGlassCreate"        };

        /// <summary>
        /// ToolsNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> ToolsNavTabAccessPolicyList = new List<string>
        {
"DAPFriendsView", "DAPFriendsCreate", "DAPFriendsFull", "FilmInventoryView", "FilmInventoryCreate", "FilmInventoryEdit", "FilmInventoryFull", "AccountingSyncView", "AccountingSyncCreate", "FilmToGlassView", "FilmToGlassCreate"        };

        /// <summary>
        /// ReportsNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> ReportsNavTabAccessPolicyList = new List<string>
        {
"ReportCutbankView", "ReportPlotView", "ReportJobView", "ReportWorkOrderView", "CRMWorkOrderDuplicateVinReportsView", "MyTeamReportsView"        };

        /// <summary>
        /// HelpNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> HelpNavTabAccessPolicyList = new List<string>
        {
"DesktopClientDownloadView", "FAQView"        };

        /// <summary>
        /// InternalNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> InternalNavTabAccessPolicyList = new List<string>
        {
"InternalCustomer", "InvoiceLocked"        };

        /// <summary>
        /// DAPClientNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> DAPClientNavTabAccessPolicyList = new List<string>
        {
"PlotView", "NestView"        };

        /// <summary>
        /// DAPClientProductionPartNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> DAPClientProductionPartNavTabAccessPolicyList = new List<string>
        {
"ProductionPartRulersView", "ProductionPartMeasureToolView", "ProductionPartResizeToolView", "ProductionPartInsertSizedGeomentryView", "ProductinPartShowXYCoordinatesView", "ProductionPartEPSImportView", "ProductionPartInsertGuidelinesView", "ProductionPartMovePreciseView", "ProductionPartRotateByAngleView", "ProductionPartCopyFromPartToPartView", "ProductionPartCopyFromPartToUserPatternView", "UserPatternCopyFromUserPatternToUserPatternView"        };

        /// <summary>
        /// DAPClientUserPatternNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> DAPClientUserPatternNavTabAccessPolicyList = new List<string>
        {
"UserPatternRulersView", "UserPatternMeasureToolView", "UserPatternResizeToolView", "UserPatternInsertSizedGeomentryView", "UserPatternShowXYCoordinatesView", "UserPatternEPSImportView", "UserPatternInsertGuidelinesView", "UserPatternMovePreciseView", "UserPatternRotateByAngleView", "UserPatternCopyFromUserPatternToUserPatternView"        };

        /// <summary>
        /// AgreementNavTabAccessPolicyList list.
        /// </summary>
        private static List<string> AgreementNavTabAccessPolicyList = new List<string>
        {
"AgreementRequiresSaaS", "AgreementRequiresEULA"        };

        #endregion Page Access Policy Requirements Lists...

        #region Page Access Policy Extension Helper Methods...

        /// <summary>
        /// Adds HomePagePageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddHomePagePageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the policy under the constant's value, which is the text
            // "HomePagePageAccessPolicy"; callers that request a policy by that string or by the
            // constant get this one.
            options.AddPolicy(HomePagePageAccessPolicy, builder =>
            {
                // RequireAssertion wraps the lambda as a requirement that is evaluated on every
                // authorization check for this policy, not once at registration.
                builder.RequireAssertion(context =>
                {
                    // Passes when the principal holds any of the four HomePage roles: View,
                    // Create, Edit or Full. For example, a user whose only role is "HomePageEdit"
                    // fails the checks for the first two entries, matches the third, and the
                    // policy succeeds; a principal with no role claims matches nothing and fails.
                    return HomePagePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds HomePageNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddHomePageNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Uses its own policy name, but the role list behind it holds the same four entries as
            // the HomePage page list, so the two policies admit exactly the same principals.
            options.AddPolicy(HomePageNavTabAccessPolicy, builder =>
            {
                // The assertion is built here but captures the static list by reference, so the
                // list is read each time the policy is evaluated.
                builder.RequireAssertion(context =>
                {
                    // Checks the four HomePage roles in the order View, Create, Edit, Full and
                    // stops at the first match; Any on this non-empty list returns false only
                    // after all four checks fail.
                    return HomePageNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds PartSearchPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddPartSearchPageAccessPolicy(this AuthorizationOptions options)
        {
            // Adds the part-search page policy; it is the narrowest Parts check, with only two
            // accepted roles.
            options.AddPolicy(PartSearchPageAccessPolicy, builder =>
            {
                // The assertion receives the AuthorizationHandlerContext, whose User is the
                // principal being authorized.
                builder.RequireAssertion(context =>
                {
                    // Accepts "PartSearchView" or "PartSearchFull". Both are also in the Parts
                    // nav-tab list, so anyone passing this policy also passes
                    // PartsNavTabAccessPolicy, but the reverse does not hold.
                    return PartSearchPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds FavoritePartsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddFavoritePartsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the favorite-parts page policy under its nameof constant.
            options.AddPolicy(FavoritePartsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Two accepted roles, "FavoritePartsView" and "FavoritePartsFull". A user
                    // holding only "PartSearchFull" fails here even though that role opens the
                    // part-search page.
                    return FavoritePartsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds PartRevisionsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddPartRevisionsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the part-revisions page policy; its list has the four-step View, Create,
            // Edit, Full pattern.
            options.AddPolicy(PartRevisionsPageAccessPolicy, builder =>
            {
                // As in every method here, the only requirement added is this assertion, so no
                // authentication or other claim is required on top of the role match.
                builder.RequireAssertion(context =>
                {
                    // Succeeds for any one of the four PartRevisions roles.
                    // "KittingPartRevisionsView" is not among them, so a user with only that role
                    // is refused here while still passing the Parts nav-tab policy.
                    return PartRevisionsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds PartsWatchListPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddPartsWatchListPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the parts watch-list page policy.
            options.AddPolicy(PartsWatchListPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts three roles: "PartsWatchListView", "PartsWatchListCreate" and
                    // "PartsWatchListFull". A principal whose only watch-list role is some other
                    // variant fails this assertion.
                    return PartsWatchListPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds PartsNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddPartsNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the Parts nav-tab policy, the broadest check in the Parts group.
            options.AddPolicy(PartsNavTabAccessPolicy, builder =>
            {
                // The assertion is the sole requirement, so the tab decision rests entirely on the
                // fifteen-entry list read below.
                builder.RequireAssertion(context =>
                {
                    // The list merges every role of the PartSearch, FavoriteParts, PartRevisions
                    // and PartsWatchList page lists with four more: "RecentlyAddedPartsView",
                    // "RecentlyAccessedPartsView", "CatalogView" and "KittingPartRevisionsView".
                    // So a user holding only "CatalogView" passes this tab policy but none of the
                    // four Parts page policies.
                    return PartsNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMCustomersPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMCustomersPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM customers page policy under its nameof constant.
            options.AddPolicy(CRMCustomersPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of "CRMCustomersView", "CRMCustomersCreate", "CRMCustomersEdit" or
                    // "CRMCustomersFull" is enough. All four also appear in the CRM nav-tab list.
                    return CRMCustomersPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMDealsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMDealsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM deals page policy.
            options.AddPolicy(CRMDealsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // The list holds three roles, "CRMDealsView", "CRMDealsCreate" and
                    // "CRMDealsEdit". A principal passes on any one of them; a deals role outside
                    // these three does not count.
                    return CRMDealsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds JobsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddJobsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the jobs page policy.
            options.AddPolicy(JobsPageAccessPolicy, builder =>
            {
                // The assertion lambda runs per authorization attempt, so role changes carried by
                // a new principal take effect on the next check.
                builder.RequireAssertion(context =>
                {
                    // Passes on "JobsView", "JobsCreate", "JobsEdit" or "JobsFull".
                    // "JobsDashboardView" is not in this list, so a user with only that role is
                    // refused here but admitted by the CRM nav-tab policy.
                    return JobsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds QuotesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddQuotesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the quotes page policy.
            options.AddPolicy(QuotesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "QuotesView", "QuotesCreate" or "QuotesEdit", three roles in all;
                    // each is also in the CRM nav-tab list.
                    return QuotesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AutoWarrantiesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAutoWarrantiesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the auto warranties page policy, which is separate from the admin auto
            // warranties policy further down.
            options.AddPolicy(AutoWarrantiesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "AutoWarrantiesView", "AutoWarrantiesCreate" or
                    // "AutoWarrantiesEdit". Roles with the "AdminAutoWarranties" prefix are
                    // different strings and do not satisfy this check.
                    return AutoWarrantiesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds MarineWarrantiesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddMarineWarrantiesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the marine warranties page policy.
            options.AddPolicy(MarineWarrantiesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Three accepted roles: the View, Create and Edit forms of "MarineWarranties".
                    // A user holding only "AdminMarineWarrantiesView" fails here.
                    return MarineWarrantiesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AircraftWarrantiesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAircraftWarrantiesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the aircraft warranties page policy.
            options.AddPolicy(AircraftWarrantiesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Succeeds on "AircraftWarrantiesView", "AircraftWarrantiesCreate" or
                    // "AircraftWarrantiesEdit"; the admin-prefixed aircraft roles are separate
                    // strings and are not matched.
                    return AircraftWarrantiesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds ArchitecturalWarrantiesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddArchitecturalWarrantiesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the architectural warranties page policy.
            options.AddPolicy(ArchitecturalWarrantiesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the View, Create and Edit forms of "ArchitecturalWarranties". These
                    // three roles do not open the architectural compatibility page, which has its
                    // own list.
                    return ArchitecturalWarrantiesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds ArchitecturalCompatibilityPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddArchitecturalCompatibilityPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the architectural compatibility page policy, kept apart from the
            // architectural warranties policy.
            options.AddPolicy(ArchitecturalCompatibilityPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "ArchitecturalCompatibilityView", "ArchitecturalCompatibilityCreate"
                    // or "ArchitecturalCompatibilityEdit". For example,
                    // "ArchitecturalWarrantiesEdit" matches none of these and the check fails.
                    return ArchitecturalCompatibilityPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMWorkOrdersPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMWorkOrdersPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM work orders page policy.
            options.AddPolicy(CRMWorkOrdersPageAccessPolicy, builder =>
            {
                // A single assertion requirement, so the outcome is just the boolean returned
                // below.
                builder.RequireAssertion(context =>
                {
                    // Any of the four "CRMWorkOrders" roles (View, Create, Edit, Full) passes.
                    // Roles for work order types or statuses have their own policies and do not
                    // satisfy this one.
                    return CRMWorkOrdersPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMInvoicesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMInvoicesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM invoices page policy.
            options.AddPolicy(CRMInvoicesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes for "CRMInvoicesView", "CRMInvoicesCreate", "CRMInvoicesEdit" or
                    // "CRMInvoicesFull". "CRMPendingBillsView" is not among them and only counts
                    // toward the CRM nav tab.
                    return CRMInvoicesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMPayrollPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMPayrollPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM payroll page policy, one of three payroll-related page policies.
            options.AddPolicy(CRMPayrollPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "CRMPayroll" roles. The commission roles
                    // "CRMCommissionMyPayView" and "CRMCommissionMyTeamPayView" are not in this
                    // list, so holding either alone fails here.
                    return CRMPayrollPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMPayrollBatchPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMPayrollBatchPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM payroll batch page policy.
            options.AddPolicy(CRMPayrollBatchPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "CRMPayrollBatchView", "CRMPayrollBatchCreate",
                    // "CRMPayrollBatchEdit" or "CRMPayrollBatchFull". The plain payroll roles such
                    // as "CRMPayrollFull" are different strings and do not match.
                    return CRMPayrollBatchPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMPayrollBatchEntryPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMPayrollBatchEntryPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM payroll batch entry page policy.
            options.AddPolicy(CRMPayrollBatchEntryPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of the four "CRMPayrollBatchEntry" roles is sufficient. A user holding
                    // only "CRMPayrollBatchFull" fails this check, because batch roles and
                    // batch-entry roles are distinct strings.
                    return CRMPayrollBatchEntryPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMPricingTierPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMPricingTierPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM pricing tier page policy.
            options.AddPolicy(CRMPricingTierPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the View, Create, Edit and Full forms of "CRMPricingTier". Item
                    // price roles are checked by separate policies.
                    return CRMPricingTierPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMItemPricePageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMItemPricePageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM item price page policy, one of the two-role lists in this file.
            options.AddPolicy(CRMItemPricePageAccessPolicy, builder =>
            {
                // Evaluated on each request for this policy; with only two entries, at most two
                // role checks are made.
                builder.RequireAssertion(context =>
                {
                    // Passes on "CRMItemPriceView" or "CRMItemPriceEdit" only. For example, a user
                    // with "CRMItemPriceOverrideEdit" is refused here, because that string is not
                    // in this list.
                    return CRMItemPricePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMItemPriceOverridePageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMItemPriceOverridePageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM item price override page policy.
            options.AddPolicy(CRMItemPriceOverridePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "CRMItemPriceOverride" roles (View, Create, Edit, Full);
                    // the plain item price roles do not satisfy it.
                    return CRMItemPriceOverridePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMCustomerAddendumItemPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMCustomerAddendumItemPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM customer addendum item page policy.
            options.AddPolicy(CRMCustomerAddendumItemPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "CRMCustomerAddendumItemView", "CRMCustomerAddendumItemCreate",
                    // "CRMCustomerAddendumItemEdit" or "CRMCustomerAddendumItemFull"; template and
                    // addendum roles have their own lists.
                    return CRMCustomerAddendumItemPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMCustomerAddendumTemplatePageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMCustomerAddendumTemplatePageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM customer addendum template page policy.
            options.AddPolicy(CRMCustomerAddendumTemplatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any one of the four "CRMCustomerAddendumTemplate" roles grants access; a
                    // user holding only "CRMCustomerAddendumItemFull" fails.
                    return CRMCustomerAddendumTemplatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMCustomerAddendumPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMCustomerAddendumPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM customer addendum page policy.
            options.AddPolicy(CRMCustomerAddendumPageAccessPolicy, builder =>
            {
                // The assertion is the policy's only requirement.
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "CRMCustomerAddendum" roles. The item and template roles
                    // share the prefix but are longer strings, so they do not match here.
                    return CRMCustomerAddendumPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMCustomerVehicleInventoryPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMCustomerVehicleInventoryPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM customer vehicle inventory page policy.
            options.AddPolicy(CRMCustomerVehicleInventoryPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on the View, Create, Edit or Full forms of
                    // "CRMCustomerVehicleInventory". "CRMDealershipInventoryView" is not in this
                    // list and only affects the CRM nav tab.
                    return CRMCustomerVehicleInventoryPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMWorkOrderTypesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMWorkOrderTypesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM work order types page policy.
            options.AddPolicy(CRMWorkOrderTypesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "CRMWorkOrderTypes" roles. The work order status roles
                    // belong to the Settings group and do not satisfy this check.
                    return CRMWorkOrderTypesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMTaxCodesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMTaxCodesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM tax codes page policy.
            options.AddPolicy(CRMTaxCodesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of "CRMTaxCodesView", "CRMTaxCodesCreate", "CRMTaxCodesEdit" or
                    // "CRMTaxCodesFull" passes.
                    return CRMTaxCodesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMSubsidiaryPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMSubsidiaryPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM subsidiary page policy.
            options.AddPolicy(CRMSubsidiaryPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "CRMSubsidiary" roles; a principal lacking all four fails,
                    // whatever other CRM roles it has.
                    return CRMSubsidiaryPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM nav-tab policy, the widest list in the CRM group.
            options.AddPolicy(CRMNavTabAccessPolicy, builder =>
            {
                // Because Any short-circuits, a principal holding an early entry such as
                // "CRMCustomersView" is accepted after one check, while one holding only a late
                // entry is checked against most of the list first.
                builder.RequireAssertion(context =>
                {
                    // The list holds every role of the CRM-related page lists above (customers
                    // through subsidiary, including jobs, quotes and the warranty and
                    // compatibility pages) plus five more: "JobsDashboardView",
                    // "CRMCommissionMyPayView", "CRMCommissionMyTeamPayView",
                    // "CRMDealershipInventoryView" and "CRMPendingBillsView". So any principal
                    // that passes one of those page policies also passes this tab policy, and a
                    // user with only "CRMPendingBillsView" passes the tab but none of those pages.
                    return CRMNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DesignTasksPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDesignTasksPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the design tasks page policy.
            options.AddPolicy(DesignTasksPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "DesignTasksView", "DesignTasksCreate", "DesignTasksEdit" or
                    // "DesignTasksFull"; all four are also in the Designer nav-tab list.
                    return DesignTasksPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DesignNotesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDesignNotesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the design notes page policy.
            options.AddPolicy(DesignNotesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of the four "DesignNotes" roles passes; a user with only a design task
                    // role fails here.
                    return DesignNotesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DesignFeedbackPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDesignFeedbackPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the design feedback page policy.
            options.AddPolicy(DesignFeedbackPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the View, Create, Edit and Full forms of "DesignFeedback".
                    return DesignFeedbackPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds TemporaryPatternsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddTemporaryPatternsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the temporary patterns page policy.
            options.AddPolicy(TemporaryPatternsPageAccessPolicy, builder =>
            {
                // Like the others, this assertion reads no resource from the context, only the
                // principal's roles.
                builder.RequireAssertion(context =>
                {
                    // Passes on any of the four "TemporaryPatterns" roles.
                    // "DesignTwinPatternCreate" is not among them and counts only toward the
                    // Designer nav tab.
                    return TemporaryPatternsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CoveragesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCoveragesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the coverages page policy.
            options.AddPolicy(CoveragesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "CoveragesView", "CoveragesCreate", "CoveragesEdit" or
                    // "CoveragesFull".
                    return CoveragesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds PartCreationRulesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddPartCreationRulesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the part creation rules page policy; despite the name it sits with the
            // design pages and is part of the Designer nav-tab list, not the Parts list.
            options.AddPolicy(PartCreationRulesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of the four "PartCreationRules" roles passes. None of them appears in
                    // the Parts nav-tab list, so holding one does not by itself open the Parts
                    // tab.
                    return PartCreationRulesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DesignerTaskStatusesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDesignerTaskStatusesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the designer task statuses page policy.
            options.AddPolicy(DesignerTaskStatusesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "DesignerTaskStatuses" roles; the similarly named
                    // "DesignTasks" roles are different strings and do not match.
                    return DesignerTaskStatusesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DesignImportsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDesignImportsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the design imports page policy, which has a two-entry list.
            options.AddPolicy(DesignImportsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "DesignImportsView" or "DesignImportsFull" only.
                    return DesignImportsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DesignerPermissionsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDesignerPermissionsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the designer permissions page policy.
            options.AddPolicy(DesignerPermissionsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the View, Create, Edit and Full forms of "DesignerPermissions". The
                    // user permission roles in the Settings group are separate and do not satisfy
                    // this check.
                    return DesignerPermissionsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DesignerNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDesignerNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the Designer nav-tab policy.
            options.AddPolicy(DesignerNavTabAccessPolicy, builder =>
            {
                // The assertion runs the list below in order and returns on the first role the
                // principal holds.
                builder.RequireAssertion(context =>
                {
                    // The list merges every role of the nine design page lists above with two
                    // more, "DesignEditorView" and "DesignTwinPatternCreate". For example, a user
                    // whose only role is "DesignEditorView" passes this tab policy but fails every
                    // design page policy, since none of their lists contains that role.
                    return DesignerNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminSubscriptionsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminSubscriptionsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin subscriptions page policy.
            options.AddPolicy(AdminSubscriptionsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "AdminSubscriptionsView", "AdminSubscriptionsCreate" or
                    // "AdminSubscriptionsEdit", three roles in all.
                    return AdminSubscriptionsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIOCustomersPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIOCustomersPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin customers page policy.
            options.AddPolicy(AdminZALRERIOCustomersPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on any of the four "AdminZALRERIOCustomers" roles.
                    // "ImpersonateUsersFull" is not in this list; it appears only in the admin
                    // nav-tab list.
                    return AdminZALRERIOCustomersPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminAutoWarrantiesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminAutoWarrantiesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin auto warranties page policy.
            options.AddPolicy(AdminAutoWarrantiesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "AdminAutoWarrantiesView", "AdminAutoWarrantiesEdit" or
                    // "AdminAutoWarrantiesFull"; there is no Create entry, so a role with that
                    // suffix would not match.
                    return AdminAutoWarrantiesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminMarineWarrantiesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminMarineWarrantiesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin marine warranties page policy.
            options.AddPolicy(AdminMarineWarrantiesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Two accepted roles, "AdminMarineWarrantiesView" and
                    // "AdminMarineWarrantiesEdit"; the non-admin "MarineWarranties" roles do not
                    // satisfy this check.
                    return AdminMarineWarrantiesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminAircraftWarrantiesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminAircraftWarrantiesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin aircraft warranties page policy.
            options.AddPolicy(AdminAircraftWarrantiesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "AdminAircraftWarrantiesView" or "AdminAircraftWarrantiesEdit"
                    // only.
                    return AdminAircraftWarrantiesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminArchitecturalWarrantiesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminArchitecturalWarrantiesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin architectural warranties page policy.
            options.AddPolicy(AdminArchitecturalWarrantiesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the View and Edit forms of "AdminArchitecturalWarranties", two roles
                    // in all.
                    return AdminArchitecturalWarrantiesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIOCustomerBuildingPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIOCustomerBuildingPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin customer building page policy.
            options.AddPolicy(AdminZALRERIOCustomerBuildingPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of "AdminZALRERIOCustomerBuildingView",
                    // "AdminZALRERIOCustomerBuildingCreate" or "AdminZALRERIOCustomerBuildingEdit"
                    // passes.
                    return AdminZALRERIOCustomerBuildingPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIOCustomerVehiclePageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIOCustomerVehiclePageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin customer vehicle page policy.
            options.AddPolicy(AdminZALRERIOCustomerVehiclePageAccessPolicy, builder =>
            {
                // The assertion is the policy's sole requirement.
                builder.RequireAssertion(context =>
                {
                    // Accepts the View, Create and Edit forms of "AdminZALRERIOCustomerVehicle".
                    // "AdminZALRERIOVehicleView" differs from these strings and is accepted only
                    // by the admin nav tab.
                    return AdminZALRERIOCustomerVehiclePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIOCustomerMarinePageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIOCustomerMarinePageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin customer marine page policy.
            options.AddPolicy(AdminZALRERIOCustomerMarinePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on the three "AdminZALRERIOCustomerMarine" roles, View, Create and
                    // Edit.
                    return AdminZALRERIOCustomerMarinePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIOCustomerAircraftPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIOCustomerAircraftPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin customer aircraft page policy.
            options.AddPolicy(AdminZALRERIOCustomerAircraftPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "AdminZALRERIOCustomerAircraftView",
                    // "AdminZALRERIOCustomerAircraftCreate" or
                    // "AdminZALRERIOCustomerAircraftEdit".
                    return AdminZALRERIOCustomerAircraftPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminDealerListingsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminDealerListingsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin dealer listings page policy.
            options.AddPolicy(AdminDealerListingsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "AdminDealerListings" roles.
                    // "AdminDealerListingApprovalsFull" and "AdminDealerListingVendorIdEdit" use
                    // the singular "Listing" and are not in this list, so each on its own fails
                    // here but passes the admin nav tab.
                    return AdminDealerListingsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DAPClientUpdateChannelAdminPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDAPClientUpdateChannelAdminPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the client update channel admin page policy; its constant lacks the
            // "Admin" prefix, but its roles are part of the admin nav-tab list.
            options.AddPolicy(DAPClientUpdateChannelAdminPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "DAPClientUpdateChannelAdminView" or
                    // "DAPClientUpdateChannelAdminEdit" only.
                    return DAPClientUpdateChannelAdminPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIOCampaignsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIOCampaignsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin campaigns page policy.
            options.AddPolicy(AdminZALRERIOCampaignsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the View, Create and Edit forms of "AdminZALRERIOCampaigns"; the
                    // campaign item roles have their own policies.
                    return AdminZALRERIOCampaignsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIOCampaignItemsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIOCampaignItemsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin campaign items page policy.
            options.AddPolicy(AdminZALRERIOCampaignItemsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "AdminZALRERIOCampaignItemsView",
                    // "AdminZALRERIOCampaignItemsCreate" or "AdminZALRERIOCampaignItemsEdit".
                    return AdminZALRERIOCampaignItemsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIOCampaignItemAvailabilityPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIOCampaignItemAvailabilityPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin campaign item availability page policy.
            options.AddPolicy(AdminZALRERIOCampaignItemAvailabilityPageAccessPolicy, builder =>
            {
                // The assertion closes over the four-entry availability list.
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "AdminZALRERIOCampaignItemAvailability" roles, View through
                    // Full. A user with only "AdminZALRERIOCampaignItemsEdit" fails, because that
                    // is a different string.
                    return AdminZALRERIOCampaignItemAvailabilityPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminZALRERIODealsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminZALRERIODealsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin deals page policy.
            options.AddPolicy(AdminZALRERIODealsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "AdminZALRERIODealsView", "AdminZALRERIODealsCreate" or
                    // "AdminZALRERIODealsEdit"; the CRM deal roles do not match.
                    return AdminZALRERIODealsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminDealerLocationsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminDealerLocationsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin dealer locations page policy.
            options.AddPolicy(AdminDealerLocationsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on the View, Create and Edit forms of "AdminDealerLocations".
                    return AdminDealerLocationsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminReferralCheckoutPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminReferralCheckoutPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin referral checkout page policy.
            options.AddPolicy(AdminReferralCheckoutPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Two accepted roles: "AdminReferralCheckoutView" and
                    // "AdminReferralCheckoutEdit".
                    return AdminReferralCheckoutPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AdminTrainingPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAdminTrainingPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin training page policy.
            options.AddPolicy(AdminTrainingPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "AdminTraining" roles. "AdminTrainingVideoView" is not in
                    // this list and only counts for the admin nav tab.
                    return AdminTrainingPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds TrainingAttendeeManagementPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddTrainingAttendeeManagementPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the training attendee management page policy, which is part of the admin
            // nav-tab list despite having no "Admin" prefix.
            options.AddPolicy(TrainingAttendeeManagementPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on any of the four "TrainingAttendeeManagement" roles; the admin
                    // training roles do not satisfy it.
                    return TrainingAttendeeManagementPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds ZALRERIOAdminNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddZALRERIOAdminNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the admin nav-tab policy.
            options.AddPolicy(ZALRERIOAdminNavTabAccessPolicy, builder =>
            {
                // This list is among the longest here, so a principal matching none of it costs
                // one IsInRole call per entry before the assertion returns false.
                builder.RequireAssertion(context =>
                {
                    // The list merges every role of the admin page lists above, from subscriptions
                    // through training attendee management, with eight more:
                    // "ImpersonateUsersFull", "AdminDealerListingApprovalsFull",
                    // "AdminReportCutbankView", "AdminReportPlotView",
                    // "AdminDealerListingVendorIdEdit", "AdminOutboundNotificationsView",
                    // "AdminZALRERIOVehicleView" and "AdminTrainingVideoView". For example,
                    // "AdminReportPlotView" alone passes this tab policy and no admin page policy.
                    return ZALRERIOAdminNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds ZALRERIOAccountDAPInvoicesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddZALRERIOAccountDAPInvoicesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the account client invoices page policy.
            options.AddPolicy(ZALRERIOAccountDAPInvoicesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "ZALRERIOAccountDAPInvoicesView" or
                    // "ZALRERIOAccountDAPInvoicesFull".
                    return ZALRERIOAccountDAPInvoicesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds ZALRERIOAccountNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddZALRERIOAccountNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the account nav-tab policy.
            options.AddPolicy(ZALRERIOAccountNavTabAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts five roles: "ZALRERIOAccountTransactionsView",
                    // "ZALRERIOAccountMakePaymentView", "ZALRERIOAccountInvoicesView" and both
                    // roles of the client invoices page list. A user with only
                    // "ZALRERIOAccountInvoicesView" passes the tab but not the client invoices
                    // page policy.
                    return ZALRERIOAccountNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds LocationsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddLocationsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the locations page policy, the first of the Settings group.
            options.AddPolicy(LocationsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "LocationsView", "LocationsCreate", "LocationsEdit" or
                    // "LocationsFull". Location employee and plot requirement roles have their own
                    // policies.
                    return LocationsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds LaborProfilesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddLaborProfilesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the labor profiles page policy.
            options.AddPolicy(LaborProfilesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of the four "LaborProfiles" roles passes.
                    return LaborProfilesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds MaterialsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddMaterialsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the materials page policy.
            options.AddPolicy(MaterialsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the View, Create, Edit and Full forms of "Materials".
                    return MaterialsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds PriceColumnsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddPriceColumnsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the price columns page policy.
            options.AddPolicy(PriceColumnsPageAccessPolicy, builder =>
            {
                // As elsewhere, only the principal's roles decide the result.
                builder.RequireAssertion(context =>
                {
                    // Passes on any of the four "PriceColumns" roles.
                    return PriceColumnsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds LocatorListingsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddLocatorListingsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the locator listings page policy.
            options.AddPolicy(LocatorListingsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Two accepted roles, "LocatorListingsView" and "LocatorListingsEdit"; admin
                    // dealer listing roles do not satisfy this check.
                    return LocatorListingsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds WebConnectPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddWebConnectPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the web connect page policy.
            options.AddPolicy(WebConnectPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "WebConnect" roles, View through Full.
                    return WebConnectPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds UsersPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddUsersPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the users page policy.
            options.AddPolicy(UsersPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "UsersView", "UsersCreate" or "UsersEdit". The user permission
                    // roles are separate strings, so "UserPermissionsFull" alone fails here.
                    return UsersPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMItemsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMItemsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM items page policy; despite the prefix, its roles belong to the
            // Settings nav-tab list, not the CRM one.
            options.AddPolicy(CRMItemsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "CRMItems" roles. None of them is in the CRM nav-tab list,
                    // so holding only "CRMItemsFull" passes this page and the Settings tab but not
                    // the CRM tab.
                    return CRMItemsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMWorkOrderStatusesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMWorkOrderStatusesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM work order statuses page policy, which is also grouped under
            // Settings.
            options.AddPolicy(CRMWorkOrderStatusesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of the four "CRMWorkOrderStatuses" roles passes; the work order type
                    // roles do not.
                    return CRMWorkOrderStatusesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds TechCommissionSetupPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddTechCommissionSetupPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the tech commission setup page policy.
            options.AddPolicy(TechCommissionSetupPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "TechCommissionSetupView", "TechCommissionSetupCreate" or
                    // "TechCommissionSetupEdit".
                    return TechCommissionSetupPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds LocationEmployeesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddLocationEmployeesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the location employees page policy.
            options.AddPolicy(LocationEmployeesPageAccessPolicy, builder =>
            {
                // The assertion closes over a three-entry list.
                builder.RequireAssertion(context =>
                {
                    // Passes on "LocationEmployeesView", "LocationEmployeesCreate" or
                    // "LocationEmployeesFull"; there is no Edit entry, so a role with that suffix
                    // would not match.
                    return LocationEmployeesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds LocationPlotRequirementsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddLocationPlotRequirementsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the location plot requirements page policy.
            options.AddPolicy(LocationPlotRequirementsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Two accepted roles, "LocationPlotRequirementsView" and
                    // "LocationPlotRequirementsEdit".
                    return LocationPlotRequirementsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMWorkspaceSettingsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMWorkspaceSettingsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM workspace settings page policy, another CRM-prefixed policy whose
            // roles sit in the Settings nav-tab list.
            options.AddPolicy(CRMWorkspaceSettingsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "CRMWorkspaceSettingsView" or "CRMWorkspaceSettingsEdit" only.
                    return CRMWorkspaceSettingsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds UserPermissionsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddUserPermissionsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the user permissions page policy.
            options.AddPolicy(UserPermissionsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "UserPermissions" roles; the designer permission roles do
                    // not satisfy it.
                    return UserPermissionsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds CRMCustomRolesPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddCRMCustomRolesPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the CRM custom roles page policy.
            options.AddPolicy(CRMCustomRolesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Any of "CRMCustomRolesView", "CRMCustomRolesCreate", "CRMCustomRolesEdit" or
                    // "CRMCustomRolesFull" passes.
                    return CRMCustomRolesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds SettingsNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddSettingsNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the Settings nav-tab policy.
            options.AddPolicy(SettingsNavTabAccessPolicy, builder =>
            {
                // The lambda is evaluated whenever this policy is checked, for example each time a
                // view decides whether to show the tab.
                builder.RequireAssertion(context =>
                {
                    // The list merges every role of the Settings page lists above, locations
                    // through custom roles, with two more: "UserPreferencesEdit" and
                    // "LocationDashboardsView". Because "UserPreferencesEdit" comes first, a user
                    // holding it is accepted after a single role check.
                    return SettingsNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds ShopNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddShopNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the Shop nav-tab policy; it has no companion page policies here.
            options.AddPolicy(ShopNavTabAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "ShopView", "ShopAddToCartFull", "ShopCartApproverFull" or
                    // "ShopCheckoutFull". Any one of them suffices, so a user with only
                    // "ShopCheckoutFull" still passes.
                    return ShopNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DAPFriendsPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDAPFriendsPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the client friends page policy.
            options.AddPolicy(DAPFriendsPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "DAPFriendsView", "DAPFriendsCreate" or "DAPFriendsFull"; there is
                    // no Edit entry in this list.
                    return DAPFriendsPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds FilmInventoryPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddFilmInventoryPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the film inventory page policy.
            options.AddPolicy(FilmInventoryPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts the four "FilmInventory" roles, View through Full.
                    return FilmInventoryPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AccountingSyncPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAccountingSyncPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the accounting sync page policy.
            options.AddPolicy(AccountingSyncPageAccessPolicy, builder =>
            {
                // This assertion checks at most two roles.
                builder.RequireAssertion(context =>
                {
                    // Passes on "AccountingSyncView" or "AccountingSyncCreate" only.
                    return AccountingSyncPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds FilmToGlassPageAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddFilmToGlassPageAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the film-to-glass page policy.
            options.AddPolicy(FilmToGlassPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts "FilmToGlassView" or "FilmToGlassCreate".
                    return FilmToGlassPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds ToolsNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddToolsNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the Tools nav-tab policy.
            options.AddPolicy(ToolsNavTabAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Its eleven entries are exactly the roles of the friends, film inventory,
                    // accounting sync and film-to-glass page lists, with nothing extra. So this
                    // tab policy passes precisely when at least one of those four page policies
                    // passes.
                    return ToolsNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds ReportsNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddReportsNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the Reports nav-tab policy, which has no page policies of its own here.
            options.AddPolicy(ReportsNavTabAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts six roles: "ReportCutbankView", "ReportPlotView", "ReportJobView",
                    // "ReportWorkOrderView", "CRMWorkOrderDuplicateVinReportsView" and
                    // "MyTeamReportsView". The admin report roles such as "AdminReportPlotView"
                    // are different strings and do not count here.
                    return ReportsNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds HelpNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddHelpNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the Help nav-tab policy.
            options.AddPolicy(HelpNavTabAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "DesktopClientDownloadView" or "FAQView".
                    return HelpNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds InternalNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddInternalNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the Internal nav-tab policy.
            options.AddPolicy(InternalNavTabAccessPolicy, builder =>
            {
                // The list has two entries, so the assertion makes at most two role checks.
                builder.RequireAssertion(context =>
                {
                    // Accepts "InternalCustomer" or "InvoiceLocked". These are tested as role
                    // names like every other entry, so the principal must carry them as roles for
                    // the check to pass.
                    return InternalNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DAPClientNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDAPClientNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the client nav-tab policy.
            options.AddPolicy(DAPClientNavTabAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Passes on "PlotView" or "NestView"; the report and admin plot roles are
                    // separate strings and do not match.
                    return DAPClientNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DAPClientProductionPartNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDAPClientProductionPartNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the client production-part tool policy.
            options.AddPolicy(DAPClientProductionPartNavTabAccessPolicy, builder =>
            {
                // The assertion closes over a twelve-entry list of tool roles.
                builder.RequireAssertion(context =>
                {
                    // Accepts any of the twelve listed roles: the production-part tool roles plus
                    // "UserPatternCopyFromUserPatternToUserPatternView", which also appears in the
                    // user-pattern list. So a user whose only role is that one passes both this
                    // policy and the user-pattern policy.
                    return DAPClientProductionPartNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds DAPClientUserPatternNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddDAPClientUserPatternNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the client user-pattern tool policy.
            options.AddPolicy(DAPClientUserPatternNavTabAccessPolicy, builder =>
            {
                builder.RequireAssertion(context =>
                {
                    // Accepts any of ten "UserPattern" tool roles. The production-part tool roles
                    // are different strings, so for example "ProductionPartRulersView" alone fails
                    // here.
                    return DAPClientUserPatternNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        /// <summary>
        /// Adds AgreementNavTabAccessPolicy.
        /// </summary>
        /// <param name="options">AuthorizationOptions object.</param>
        public static void AddAgreementNavTabAccessPolicy(this AuthorizationOptions options)
        {
            // Registers the agreement nav-tab policy.
            options.AddPolicy(AgreementNavTabAccessPolicy, builder =>
            {
                // Like every policy in this class, it has no requirement other than this
                // assertion.
                builder.RequireAssertion(context =>
                {
                    // Passes when the principal holds "AgreementRequiresSaaS" or
                    // "AgreementRequiresEULA"; holding either one is enough, and a principal with
                    // neither fails.
                    return AgreementNavTabAccessPolicyList.Any(x => context.User.IsInRole(x));
                });
            });
        }

        #endregion Page Access Policy Extension Helper Methods...
    }
}
