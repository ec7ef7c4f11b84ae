/*
 * Lists user-pattern tool role names as string constants, mirroring the production-part set with a
 * UserPattern prefix; each value equals its identifier.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class DAPClientUserPatternClaimRoles : IDAPClaimRoles
    {
        /// <summary>
        /// These values differ from the production-part ones by prefix, so the two tool sets remain
        /// distinct strings.
        /// </summary>
        public const string UserPatternRulersView = "UserPatternRulersView";
        public const string UserPatternMeasureToolView = "UserPatternMeasureToolView";
        public const string UserPatternResizeToolView = "UserPatternResizeToolView";
        public const string UserPatternInsertSizedGeomentryView = "UserPatternInsertSizedGeomentryView";
        public const string UserPatternShowXYCoordinatesView = "UserPatternShowXYCoordinatesView";
        public const string UserPatternEPSImportView = "UserPatternEPSImportView";
        public const string UserPatternInsertGuidelinesView = "UserPatternInsertGuidelinesView";
        public const string UserPatternMovePreciseView = "UserPatternMovePreciseView";
        public const string UserPatternRotateByAngleView = "UserPatternRotateByAngleView";
        /// <summary>
        /// Its string also appears in DAPClientProductionPartClaimRoles, so both constants hold
        /// equal values.
        /// </summary>
        public const string UserPatternCopyFromUserPatternToUserPatternView = "UserPatternCopyFromUserPatternToUserPatternView";
    }
}
