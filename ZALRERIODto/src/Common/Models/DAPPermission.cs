/*
 * A named permission with a PermissionLevel and flags for view, create, edit and full access; the
 * two empty subclasses just give feature permissions and overrides their own types.
 */
using ZALRERIO.Dto.Common.Models.Auth;

namespace ZALRERIO.Dto.Common.Models
{
    public class DAPPermission
    {
        public string Name { get; set; }
        public PermissionLevel Level { get; set; }
        public bool PermissionHasView { get; set; }
        public bool PermissionHasCreate { get; set; }
        public bool PermissionHasEdit { get; set; }
        public bool PermissionHasFull { get; set; }
    }

    public class FeatureDAPPermission : DAPPermission { }
    public class DAPPermissionOverride : DAPPermission { }
}
