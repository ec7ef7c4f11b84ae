/*
 * Groups tool-area role names as string constants equal to their identifiers.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class ToolsClaimRoles : IDAPClaimRoles
    {
        /// <summary>
        /// DAPFriends has View, Create and Full but no Edit name.
        /// </summary>
        public const string DAPFriendsView = "DAPFriendsView";
        public const string DAPFriendsCreate = "DAPFriendsCreate";
        public const string DAPFriendsFull = "DAPFriendsFull";
        /// <summary>
        /// FilmInventory carries all four suffixes: View, Create, Edit and Full.
        /// </summary>
        public const string FilmInventoryView = "FilmInventoryView";
        public const string FilmInventoryCreate = "FilmInventoryCreate";
        public const string FilmInventoryEdit = "FilmInventoryEdit";
        public const string FilmInventoryFull = "FilmInventoryFull";
        /// <summary>
        /// AccountingSync and FilmToGlass each have only View and Create.
        /// </summary>
        public const string AccountingSyncView = "AccountingSyncView";
        public const string AccountingSyncCreate = "AccountingSyncCreate";
        public const string FilmToGlassView = "FilmToGlassView";
        public const string FilmToGlassCreate = "FilmToGlassCreate";
    }
}
