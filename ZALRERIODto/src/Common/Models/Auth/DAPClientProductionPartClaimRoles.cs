/*
 * Gathers production-part tool role names as string constants, one per editing tool, each value
 * identical to its constant name. Being const, every value is copied into referencing assemblies
 * when they compile, so those assemblies see a changed value only after they are rebuilt.
 */
using Microsoft.AspNetCore.Authorization;

namespace ZALRERIO.Dto.Common.Models.Auth
{
    public class DAPClientProductionPartClaimRoles : IDAPClaimRoles
    {
        public const string ProductionPartRulersView = "ProductionPartRulersView";
        public const string ProductionPartMeasureToolView = "ProductionPartMeasureToolView";
        public const string ProductionPartResizeToolView = "ProductionPartResizeToolView";
        public const string ProductionPartInsertSizedGeomentryView = "ProductionPartInsertSizedGeomentryView";
        public const string ProductinPartShowXYCoordinatesView = "ProductinPartShowXYCoordinatesView";
        public const string ProductionPartEPSImportView = "ProductionPartEPSImportView";
        public const string ProductionPartInsertGuidelinesView = "ProductionPartInsertGuidelinesView";
        public const string ProductionPartMovePreciseView = "ProductionPartMovePreciseView";
        public const string ProductionPartRotateByAngleView = "ProductionPartRotateByAngleView";
        public const string ProductionPartCopyFromPartToPartView = "ProductionPartCopyFromPartToPartView";
        public const string ProductionPartCopyFromPartToUserPatternView = "ProductionPartCopyFromPartToUserPatternView";
        /// <summary>
        /// Same text as the constant of this name in DAPClientUserPatternClaimRoles, so code
        /// comparing a role string cannot tell which class supplied it.
        /// </summary>
        public const string UserPatternCopyFromUserPatternToUserPatternView = "UserPatternCopyFromUserPatternToUserPatternView";
    }
}
