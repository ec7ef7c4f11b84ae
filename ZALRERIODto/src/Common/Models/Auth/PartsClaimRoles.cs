/*
 * Parts-area role names as string constants, each equal to its own identifier through nameof and
 * grouped by feature.
 */
namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class PartsClaimRoles : IDAPClaimRoles
    {
        /// <summary>
        /// Search and favorites offer only View and Full.
        /// </summary>
        public const string PartSearchView = nameof(PartSearchView);
        public const string PartSearchFull = nameof(PartSearchFull);
        public const string FavoritePartsView = nameof(FavoritePartsView);
        public const string FavoritePartsFull = nameof(FavoritePartsFull);
        /// <summary>
        /// Part revisions carry the complete View, Create, Edit and Full set.
        /// </summary>
        public const string PartRevisionsView = nameof(PartRevisionsView);
        public const string PartRevisionsCreate = nameof(PartRevisionsCreate);
        public const string PartRevisionsEdit = nameof(PartRevisionsEdit);
        public const string PartRevisionsFull = nameof(PartRevisionsFull);
        /// <summary>
        /// The recently added and recently accessed lists, like the catalog and kitting revisions
        /// below, have only a View role.
        /// </summary>
        public const string RecentlyAddedPartsView = nameof(RecentlyAddedPartsView);
        public const string RecentlyAccessedPartsView = nameof(RecentlyAccessedPartsView);
        /// <summary>
        /// The watch list has View, Create and Full, but no Edit.
        /// </summary>
        public const string PartsWatchListView = nameof(PartsWatchListView);
        public const string PartsWatchListCreate = nameof(PartsWatchListCreate);
        public const string PartsWatchListFull = nameof(PartsWatchListFull);
        public const string CatalogView = nameof(CatalogView);
        public const string KittingPartRevisionsView = nameof(KittingPartRevisionsView);
    }
}
