/*
 * Declares one ingest role name as a string constant equal to its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class IngestClaimRoles : IDAPClaimRoles
    {
        public const string IngestZALRERIODealCreate = "IngestZALRERIODealCreate";
    }
}
