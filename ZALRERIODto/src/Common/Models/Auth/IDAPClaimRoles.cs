/*
 * Declares an interface with no members, so implementing it requires nothing.
 */
namespace ZALRERIO.Dto.Common.Models.Auth
{
    public interface IDAPClaimRoles
    {
    }
}
