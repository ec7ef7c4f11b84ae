/*
 * Declares one legacy warranty role name as a constant equal to its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class LegacyWarrantyClaimRoles : IDAPClaimRoles
    {
        public const string LegacyVehicleWarrantyCreate = "LegacyVehicleWarrantyCreate";
    }
}
