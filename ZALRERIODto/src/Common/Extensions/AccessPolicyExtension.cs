/*
 * Registers named ASP.NET Core authorization policies, one per aggregate page, each granted when
 * the current user is in at least one role from a private string list. Every Add method calls
 * AddPolicy with a public name constant and a RequireAssertion lambda that runs Any over the
 * matching list with context.User.IsInRole. A single listed role is therefore enough, and list
 * order only changes how soon the check stops. Each lambda reads its static list whenever the
 * policy is evaluated rather than copying it at registration. The Add methods must run on the
 * AuthorizationOptions at startup before their policy names are used.
 */
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;
using System.Linq;

namespace ZALRERIO.Dto.Common.Extensions
{
    /// <summary>
    /// Holds eighteen extension methods on AuthorizationOptions together with the name constants
    /// and role lists they pair with. The lists overlap, so one role can open several pages.
    /// </summary>
    public static class AccessPolicyExtension
    {
        /// <summary>
        /// Grants the locations page to a user holding any of seven roles: view, create, edit or
        /// full on locations, or view, create or full on location employees. For example, a user
        /// with only LocationEmployeesView passes.
        /// </summary>
        public static void AddLocationsAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            // The policy is registered under the LocationsAggregatePageAccessPolicy constant, so
            // any reference to it must use that exact string.
            options.AddPolicy(LocationsAggregatePageAccessPolicy, builder =>
            {
                // Any stops at the first role the user holds. If the list were empty, Any would
                // return false and every user would be denied.
                builder.RequireAssertion(context => LocationsAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Opens the CRM item pricing page for any of six roles: price view or edit, or override
        /// view, create, edit or full. CRMItemPriceOverrideView alone is enough.
        /// </summary>
        public static void AddCRMItemPricingAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(CRMItemPricingAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => CRMItemPricingAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Passes a user in either of the two agreement roles, AgreementRequiresSaaS or
        /// AgreementRequiresEULA. Both are not required, because Any succeeds on the first match.
        /// </summary>
        public static void AddAgreementAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(AgreementAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => AgreementAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Five roles open the pricing tier page: view, create, edit or full on pricing tiers, plus
        /// CRMCustomersEdit. A user who can edit customers therefore passes without holding any
        /// pricing tier role.
        /// </summary>
        public static void AddCRMPricingTierAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(CRMPricingTierAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => CRMPricingTierAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Eight roles pass, split evenly between addendum items and addendum templates, each with
        /// view, create, edit and full. A template-only role such as
        /// CRMCustomerAddendumTemplateView is enough.
        /// </summary>
        public static void AddCRMCustomerAddendumAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(CRMCustomerAddendumAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => CRMCustomerAddendumAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// The broadest warranty policy accepts twelve roles: view, create or edit for auto,
        /// marine, aircraft and architectural warranties. For example, a user in only
        /// ArchitecturalWarrantiesEdit passes here but fails the vehicle warranty policy, whose
        /// list drops the three architectural entries.
        /// </summary>
        public static void AddWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(WarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => WarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Accepts nine roles, the warranty list without its architectural entries: view, create or
        /// edit on auto, marine or aircraft warranties.
        /// </summary>
        public static void AddVehicleWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(VehicleWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => VehicleWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Only the three view roles pass. For example, a user in MarineWarrantiesCreate alone
        /// passes the warranty, vehicle warranty and vehicle create policies but fails this one and
        /// the vehicle edit policy.
        /// </summary>
        public static void AddVehicleViewWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(VehicleViewWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => VehicleViewWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Only the three create roles pass, one each for auto, marine and aircraft, so view or
        /// edit roles alone fail here.
        /// </summary>
        public static void AddVehicleCreateWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(VehicleCreateWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => VehicleCreateWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Only the three edit roles pass, so a user with just view or create roles is denied.
        /// </summary>
        public static void AddVehicleEditWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(VehicleEditWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => VehicleEditWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// The admin counterpart of the warranty policy accepts nine roles: view and edit for auto,
        /// marine, aircraft and architectural, plus AdminAutoWarrantiesFull. No non-admin warranty
        /// role appears in any admin list, so a user holding only AutoWarrantiesEdit fails every
        /// admin warranty policy.
        /// </summary>
        public static void AddAdminWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(AdminWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => AdminWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Accepts seven roles, the admin warranty list minus AdminArchitecturalWarrantiesView and
        /// AdminArchitecturalWarrantiesEdit.
        /// </summary>
        public static void AddAdminVehicleWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(AdminVehicleWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => AdminVehicleWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Only the three admin view roles pass. IsInRole matches each listed name on its own, so
        /// an admin edit or full role does not count here.
        /// </summary>
        public static void AddAdminVehicleViewWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(AdminVehicleViewWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => AdminVehicleViewWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Only the three admin edit roles pass, one each for auto, marine and aircraft.
        /// </summary>
        public static void AddAdminVehicleEditWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(AdminVehicleEditWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => AdminVehicleEditWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// The list holds a single role, AdminAutoWarrantiesFull, so the check reduces to one
        /// IsInRole call. Adding a role to that list widens access the next time the policy is
        /// evaluated.
        /// </summary>
        public static void AddAdminVehicleFullWarrantyAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(AdminVehicleFullWarrantyAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => AdminVehicleFullWarrantyAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Passes any of five roles: view, create, edit or full on work orders, or
        /// CRMWorkOrderDuplicateVinReportsView.
        /// </summary>
        public static void AddCRMWorkOrdersAggregatPageAccessPolicy(this AuthorizationOptions options)
        {
            // The policy is registered under CRMWorkOrdersAggregatePageAccessPolicy, and that
            // constant is the name it must be referenced by.
            options.AddPolicy(CRMWorkOrdersAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => CRMWorkOrdersAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Ten roles pass: LocationsView and LocationsEdit, four work order type roles (view,
        /// create, edit, full) and four work order status roles (view, create, edit, delete). For
        /// example, a user in only LocationsView passes both this policy and the locations
        /// aggregate policy.
        /// </summary>
        public static void AddLocationsWorkOrderTypesPageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(LocationsWorkOrderTypesPageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => LocationsWorkOrderTypesPageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        /// <summary>
        /// Eight roles pass: four admin training roles and four attendee management roles, each in
        /// view, create, edit and full. TrainingAttendeeManagementView alone is enough.
        /// </summary>
        public static void AddTrainingAggregatePageAccessPolicy(this AuthorizationOptions options)
        {
            options.AddPolicy(TrainingAggregatePageAccessPolicy, builder =>
            {
                builder.RequireAssertion(context => TrainingAggregatePageAccessPolicyRequirements.Any(x => context.User.IsInRole(x)));
            });
        }

        #region Locations Aggregate Policy

        //policy identifier for locations aggregate page
        public const string LocationsAggregatePageAccessPolicy = "LocationsAggregatePageAccessPolicy";

        //list of claims required for locations aggregate page
        private static List<string> LocationsAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "LocationsView",
            "LocationsCreate",
            "LocationsEdit",
            "LocationsFull",
            "LocationEmployeesView",
            "LocationEmployeesCreate",
            "LocationEmployeesFull"
        };

        #endregion Locations Aggregate Policy

        #region CRM Item Pricing Aggregate Policy

        //policy identifier for CRM item pricing aggregate page
        public const string CRMItemPricingAggregatePageAccessPolicy = "CRMItemPricingAggregatePageAccessPolicy";

        //list of claims required for CRM item pricing aggregate page
        private static List<string> CRMItemPricingAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "CRMItemPriceView",
            "CRMItemPriceEdit",
            "CRMItemPriceOverrideView",
            "CRMItemPriceOverrideCreate",
            "CRMItemPriceOverrideEdit",
            "CRMItemPriceOverrideFull"
        };

        #endregion CRM Item Pricing Aggregate Policy

        #region Agreement Aggregate Policy

        //policy identifier for ageement aggregate page
        public const string AgreementAggregatePageAccessPolicy = "AgreementAggregatePageAccessPolicy";

        //list of claims required for ageement aggregate page
        private static List<string> AgreementAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AgreementRequiresSaaS",
            "AgreementRequiresEULA"
        };

        #endregion Agreement Aggregate Policy

        #region CRM Pricing Tier Aggregate Policy

        //policy identifier for pricing tier aggregate page
        public const string CRMPricingTierAggregatePageAccessPolicy = "CRMPricingTierAggregatePageAccessPolicy";

        //list of claims required for pricing tier aggregate page
        private static List<string> CRMPricingTierAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "CRMPricingTierView",
            "CRMPricingTierCreate",
            "CRMPricingTierEdit",
            "CRMPricingTierFull",
            "CRMCustomersEdit"
        };

        #endregion CRM Pricing Tier Aggregate Policy

        #region CRM Customer Addendum Aggregate Policy

        //policy identifier for customer addendum item aggregate page
        public const string CRMCustomerAddendumAggregatePageAccessPolicy = "CRMCustomerAddendumAggregatePageAccessPolicy";

        //list of claims required for customer addendum item aggregate page
        private static List<string> CRMCustomerAddendumAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "CRMCustomerAddendumItemView",
            "CRMCustomerAddendumItemCreate",
            "CRMCustomerAddendumItemEdit",
            "CRMCustomerAddendumItemFull",
            "CRMCustomerAddendumTemplateView",
            "CRMCustomerAddendumTemplateCreate",
            "CRMCustomerAddendumTemplateEdit",
            "CRMCustomerAddendumTemplateFull",
        };

        #endregion CRM Customer Addendum Aggregate Policy

        #region Warranty Aggregate Policy - For all Vehicle Warranties, as well as Architectural Warranties

        //policy identifier
        public const string WarrantyAggregatePageAccessPolicy = "WarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> WarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AutoWarrantiesView",
            "AutoWarrantiesCreate",
            "AutoWarrantiesEdit",
            "MarineWarrantiesView",
            "MarineWarrantiesCreate",
            "MarineWarrantiesEdit",
            "AircraftWarrantiesView",
            "AircraftWarrantiesCreate",
            "AircraftWarrantiesEdit",
            "ArchitecturalWarrantiesView",
            "ArchitecturalWarrantiesCreate",
            "ArchitecturalWarrantiesEdit"
        };

        #endregion Warranty Aggregate Policy

        #region Vehicle Warranty Aggregate Policy - For vehicle warranties only, not including Architectural

        //policy identifier
        public const string VehicleWarrantyAggregatePageAccessPolicy = "VehicleWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> VehicleWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AutoWarrantiesView",
            "AutoWarrantiesCreate",
            "AutoWarrantiesEdit",
            "MarineWarrantiesView",
            "MarineWarrantiesCreate",
            "MarineWarrantiesEdit",
            "AircraftWarrantiesView",
            "AircraftWarrantiesCreate",
            "AircraftWarrantiesEdit"
        };

        #endregion Vehicle Warranty Aggregate Policy

        #region Vehicle View Warranty Aggregate Policy - For vehicle warranties View only, not including Architectural

        //policy identifier
        public const string VehicleViewWarrantyAggregatePageAccessPolicy = "VehicleViewWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> VehicleViewWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AutoWarrantiesView",
            "MarineWarrantiesView",
            "AircraftWarrantiesView"
        };

        #endregion Vehicle View Warranty Aggregate Policy

        #region Vehicle Create Warranty Aggregate Policy - For vehicle warranties Create only, not including Architectural

        //policy identifier
        public const string VehicleCreateWarrantyAggregatePageAccessPolicy = "VehicleCreateWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> VehicleCreateWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AutoWarrantiesCreate",
            "MarineWarrantiesCreate",
            "AircraftWarrantiesCreate"
        };

        #endregion Vehicle Create Warranty Aggregate Policy

        #region Vehicle Edit Warranty Aggregate Policy - For vehicle warranties Edit only, not including Architectural

        //policy identifier
        public const string VehicleEditWarrantyAggregatePageAccessPolicy = "VehicleEditWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> VehicleEditWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AutoWarrantiesEdit",
            "MarineWarrantiesEdit",
            "AircraftWarrantiesEdit"
        };

        #endregion Vehicle Edit Warranty Aggregate Policy

        #region Admin Warranty Aggregate Policy

        //policy identifier
        public const string AdminWarrantyAggregatePageAccessPolicy = "AdminWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> AdminWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AdminAutoWarrantiesView",
            "AdminAutoWarrantiesEdit",
            "AdminAutoWarrantiesFull",
            "AdminMarineWarrantiesView",
            "AdminMarineWarrantiesEdit",
            "AdminAircraftWarrantiesView",
            "AdminAircraftWarrantiesEdit",
            "AdminArchitecturalWarrantiesView",
            "AdminArchitecturalWarrantiesEdit"
        };

        #endregion Admin Warranty Aggregate Policy

        #region Admin Vehicle Warranty Aggregate Policy - for Vehicle Warranties, not including Architectural

        //policy identifier
        public const string AdminVehicleWarrantyAggregatePageAccessPolicy = "AdminVehicleWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> AdminVehicleWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AdminAutoWarrantiesView",
            "AdminAutoWarrantiesEdit",
            "AdminAutoWarrantiesFull",
            "AdminMarineWarrantiesView",
            "AdminMarineWarrantiesEdit",
            "AdminAircraftWarrantiesView",
            "AdminAircraftWarrantiesEdit"
        };

        #endregion Admin Vehicle Warranty Aggregate Policy

        #region Admin Vehicle View Warranty Aggregate Policy - for Vehicle Warranties, not including Architectural

        //policy identifier
        public const string AdminVehicleViewWarrantyAggregatePageAccessPolicy = "AdminVehicleViewWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> AdminVehicleViewWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AdminAutoWarrantiesView",
            "AdminMarineWarrantiesView",
            "AdminAircraftWarrantiesView"
        };

        #endregion Admin Vehicle View Warranty Aggregate Policy

        #region Admin Vehicle Edit Warranty Aggregate Policy - for Vehicle Warranties, not including Architectural

        //policy identifier
        public const string AdminVehicleEditWarrantyAggregatePageAccessPolicy = "AdminVehicleEditWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> AdminVehicleEditWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AdminAutoWarrantiesEdit",
            "AdminMarineWarrantiesEdit",
            "AdminAircraftWarrantiesEdit"
        };

        #endregion Admin Vehicle Edit Warranty Aggregate Policy

        #region Admin Vehicle Full Warranty Aggregate Policy - for Vehicle Warranties, not including Architectural

        //policy identifier
        public const string AdminVehicleFullWarrantyAggregatePageAccessPolicy = "AdminVehicleFullWarrantyAggregatePageAccessPolicy";

        //list of claims required for pages
        private static List<string> AdminVehicleFullWarrantyAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AdminAutoWarrantiesFull",
        };

        #endregion Admin Vehicle Full Warranty Aggregate Policy

        #region CRM Work Orders Aggregate Policy

        //policy identifier for CRM Work Orders aggregate page
        public const string CRMWorkOrdersAggregatePageAccessPolicy = "CRMWorkOrdersAggregatePageAccessPolicy";

        //list of claims required for CRM Work Orders aggregate page
        private static List<string> CRMWorkOrdersAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "CRMWorkOrdersView",
            "CRMWorkOrdersCreate",
            "CRMWorkOrdersEdit",
            "CRMWorkOrdersFull",
            "CRMWorkOrderDuplicateVinReportsView"
        };

        #endregion CRM Work Orders Aggregate Policy

        #region Locations WorkOrderTypes Aggregate Policy

        //policy identifier for Locations WorkOrderTypes aggregate page
        public const string LocationsWorkOrderTypesPageAccessPolicy = "LocationsWorkOrderTypesPageAccessPolicy";

        //list of claims required for Locations WorkOrderTypes aggregate page
        private static List<string> LocationsWorkOrderTypesPageAccessPolicyRequirements = new List<string>()
        {
            "LocationsView",
            "LocationsEdit",
            "CRMWorkOrderTypesView",
            "CRMWorkOrderTypesCreate",
            "CRMWorkOrderTypesEdit",
            "CRMWorkOrderTypesFull",
            "CRMWorkOrderStatusesView",
            "CRMWorkOrderStatusesCreate",
            "CRMWorkOrderStatusesEdit",
            "CRMWorkOrderStatusesDelete",
        };

        #endregion Locations WorkOrderTypes Aggregate Policy

        #region Admin Training Aggregate Policy

        //policy identifier for training aggregate page
        public const string TrainingAggregatePageAccessPolicy = "TrainingAggregatePageAccessPolicy";

        //list of claims required for training aggregate page
        private static List<string> TrainingAggregatePageAccessPolicyRequirements = new List<string>()
        {
            "AdminTrainingView",
            "AdminTrainingCreate",
            "AdminTrainingEdit",
            "AdminTrainingFull",
            "TrainingAttendeeManagementView",
            "TrainingAttendeeManagementCreate",
            "TrainingAttendeeManagementEdit",
            "TrainingAttendeeManagementFull",
        };

        #endregion Admin Training Aggregate Policy
    }
}
