/*
 * Home page role names as string constants in the View, Create, Edit and Full set, each equal to
 * its own identifier.
 */
namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class HomePageClaimRoles : IDAPClaimRoles
    {
        public const string HomePageView = nameof(HomePageView);
        public const string HomePageCreate = nameof(HomePageCreate);
        public const string HomePageEdit = nameof(HomePageEdit);
        public const string HomePageFull = nameof(HomePageFull);
    }
}
