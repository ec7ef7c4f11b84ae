/*
 * Lists administrative role names as string constants, each value the same text as its identifier.
 * Most names pair an admin area with a View, Create, Edit or Full suffix, though areas differ in
 * which suffixes they carry, so the set of names for an area has to be read from here. Not every
 * name starts with Admin: impersonation, update-channel and training-attendee names sit in this
 * class too. Because the members are const, referencing assemblies keep the values compiled into
 * them until rebuilt.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class ZALRERIOAdminClaimRoles : IDAPClaimRoles
    {
        /// <summary>
        /// Subscriptions has View, Create and Edit without a Full name.
        /// </summary>
        public const string AdminSubscriptionsView = "AdminSubscriptionsView";
        public const string AdminSubscriptionsCreate = "AdminSubscriptionsCreate";
        public const string AdminSubscriptionsEdit = "AdminSubscriptionsEdit";
        /// <summary>
        /// ZALRERIOCustomers is one of the few areas here with all four suffixes.
        /// </summary>
        public const string AdminZALRERIOCustomersView = "AdminZALRERIOCustomersView";
        public const string AdminZALRERIOCustomersCreate = "AdminZALRERIOCustomersCreate";
        public const string AdminZALRERIOCustomersEdit = "AdminZALRERIOCustomersEdit";
        public const string AdminZALRERIOCustomersFull = "AdminZALRERIOCustomersFull";
        /// <summary>
        /// A single Full name with no View or Edit companion.
        /// </summary>
        public const string ImpersonateUsersFull = "ImpersonateUsersFull";
        /// <summary>
        /// Warranty names split by category; auto adds a Full name, while marine, aircraft and
        /// architectural have only View and Edit.
        /// </summary>
        public const string AdminAutoWarrantiesView = "AdminAutoWarrantiesView";
        public const string AdminAutoWarrantiesEdit = "AdminAutoWarrantiesEdit";
        public const string AdminAutoWarrantiesFull = "AdminAutoWarrantiesFull";
        public const string AdminMarineWarrantiesView = "AdminMarineWarrantiesView";
        public const string AdminMarineWarrantiesEdit = "AdminMarineWarrantiesEdit";
        public const string AdminAircraftWarrantiesView = "AdminAircraftWarrantiesView";
        public const string AdminAircraftWarrantiesEdit = "AdminAircraftWarrantiesEdit";
        public const string AdminArchitecturalWarrantiesView = "AdminArchitecturalWarrantiesView";
        public const string AdminArchitecturalWarrantiesEdit = "AdminArchitecturalWarrantiesEdit";
        /// <summary>
        /// Customer asset areas for building, vehicle, marine and aircraft each have View, Create
        /// and Edit but no Full name.
        /// </summary>
        public const string AdminZALRERIOCustomerBuildingView = "AdminZALRERIOCustomerBuildingView";
        public const string AdminZALRERIOCustomerBuildingCreate = "AdminZALRERIOCustomerBuildingCreate";
        public const string AdminZALRERIOCustomerBuildingEdit = "AdminZALRERIOCustomerBuildingEdit";
        public const string AdminZALRERIOCustomerVehicleView = "AdminZALRERIOCustomerVehicleView";
        public const string AdminZALRERIOCustomerVehicleCreate = "AdminZALRERIOCustomerVehicleCreate";
        public const string AdminZALRERIOCustomerVehicleEdit = "AdminZALRERIOCustomerVehicleEdit";
        public const string AdminZALRERIOCustomerMarineView = "AdminZALRERIOCustomerMarineView";
        public const string AdminZALRERIOCustomerMarineCreate = "AdminZALRERIOCustomerMarineCreate";
        public const string AdminZALRERIOCustomerMarineEdit = "AdminZALRERIOCustomerMarineEdit";
        public const string AdminZALRERIOCustomerAircraftView = "AdminZALRERIOCustomerAircraftView";
        public const string AdminZALRERIOCustomerAircraftCreate = "AdminZALRERIOCustomerAircraftCreate";
        public const string AdminZALRERIOCustomerAircraftEdit = "AdminZALRERIOCustomerAircraftEdit";
        /// <summary>
        /// DealerListings carries all four suffixes, while DealerListingApprovals has only a Full
        /// name.
        /// </summary>
        public const string AdminDealerListingsView = "AdminDealerListingsView";
        public const string AdminDealerListingsCreate = "AdminDealerListingsCreate";
        public const string AdminDealerListingsEdit = "AdminDealerListingsEdit";
        public const string AdminDealerListingsFull = "AdminDealerListingsFull";
        public const string AdminDealerListingApprovalsFull = "AdminDealerListingApprovalsFull";
        /// <summary>
        /// Update-channel names lack the Admin prefix yet live in this class, with View and Edit
        /// only.
        /// </summary>
        public const string DAPClientUpdateChannelAdminView = "DAPClientUpdateChannelAdminView";
        public const string DAPClientUpdateChannelAdminEdit = "DAPClientUpdateChannelAdminEdit";
        /// <summary>
        /// These admin report names are separate strings from ReportCutbankView and ReportPlotView
        /// in ReportsClaimRoles.
        /// </summary>
        public const string AdminReportCutbankView = "AdminReportCutbankView";
        public const string AdminReportPlotView = "AdminReportPlotView";
        /// <summary>
        /// Campaigns and campaign items have View, Create and Edit; item availability adds a Full
        /// name.
        /// </summary>
        public const string AdminZALRERIOCampaignsView = "AdminZALRERIOCampaignsView";
        public const string AdminZALRERIOCampaignsCreate = "AdminZALRERIOCampaignsCreate";
        public const string AdminZALRERIOCampaignsEdit = "AdminZALRERIOCampaignsEdit";
        public const string AdminZALRERIOCampaignItemsView = "AdminZALRERIOCampaignItemsView";
        public const string AdminZALRERIOCampaignItemsCreate = "AdminZALRERIOCampaignItemsCreate";
        public const string AdminZALRERIOCampaignItemsEdit = "AdminZALRERIOCampaignItemsEdit";
        public const string AdminZALRERIOCampaignItemAvailabilityView = "AdminZALRERIOCampaignItemAvailabilityView";
        public const string AdminZALRERIOCampaignItemAvailabilityCreate = "AdminZALRERIOCampaignItemAvailabilityCreate";
        public const string AdminZALRERIOCampaignItemAvailabilityEdit = "AdminZALRERIOCampaignItemAvailabilityEdit";
        public const string AdminZALRERIOCampaignItemAvailabilityFull = "AdminZALRERIOCampaignItemAvailabilityFull";
        /// <summary>
        /// Deals and DealerLocations each have View, Create and Edit.
        /// </summary>
        public const string AdminZALRERIODealsView = "AdminZALRERIODealsView";
        public const string AdminZALRERIODealsCreate = "AdminZALRERIODealsCreate";
        public const string AdminZALRERIODealsEdit = "AdminZALRERIODealsEdit";
        public const string AdminDealerLocationsView = "AdminDealerLocationsView";
        public const string AdminDealerLocationsCreate = "AdminDealerLocationsCreate";
        public const string AdminDealerLocationsEdit = "AdminDealerLocationsEdit";
        /// <summary>
        /// A distinct string from AdminDealerListingsEdit, so the two compare unequal.
        /// </summary>
        public const string AdminDealerListingVendorIdEdit = "AdminDealerListingVendorIdEdit";
        /// <summary>
        /// OutboundNotifications and ZALRERIOVehicle each have a View name only.
        /// </summary>
        public const string AdminOutboundNotificationsView = "AdminOutboundNotificationsView";
        public const string AdminZALRERIOVehicleView = "AdminZALRERIOVehicleView";
        /// <summary>
        /// ReferralCheckout has View and Edit only.
        /// </summary>
        public const string AdminReferralCheckoutView = "AdminReferralCheckoutView";
        public const string AdminReferralCheckoutEdit = "AdminReferralCheckoutEdit";
        /// <summary>
        /// Training has all four suffixes, and TrainingVideo only View.
        /// </summary>
        public const string AdminTrainingView = "AdminTrainingView";
        public const string AdminTrainingCreate = "AdminTrainingCreate";
        public const string AdminTrainingEdit = "AdminTrainingEdit";
        public const string AdminTrainingFull = "AdminTrainingFull";
        public const string AdminTrainingVideoView = "AdminTrainingVideoView";
        /// <summary>
        /// Attendee management names drop the Admin prefix but carry all four suffixes.
        /// </summary>
        public const string TrainingAttendeeManagementView = "TrainingAttendeeManagementView";
        public const string TrainingAttendeeManagementCreate = "TrainingAttendeeManagementCreate";
        public const string TrainingAttendeeManagementEdit = "TrainingAttendeeManagementEdit";
        public const string TrainingAttendeeManagementFull = "TrainingAttendeeManagementFull";
    }
}
