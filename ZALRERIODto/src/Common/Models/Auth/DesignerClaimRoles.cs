/*
 * Defines the designer area's role names as string constants, grouped by feature into View,
 * Create, Edit and Full variants where a feature offers them. Each value comes from nameof, so it
 * equals its own identifier text.
 */
namespace ZALRERIO.Dto.Common.Models.Auth
{
    /// <summary>
    /// Holds only compile-time constants, so nothing here needs an instance and callers read them
    /// as DesignerClaimRoles.Name.
    /// </summary>
    public class DesignerClaimRoles : IDAPClaimRoles
    {
        /// <summary>
        /// Renaming any constant also changes the string it produces: DesignEditorView yields
        /// "DesignEditorView", so anything holding the old string would no longer match.
        /// </summary>
        public const string DesignEditorView = nameof(DesignEditorView);
        public const string DesignTasksView = nameof(DesignTasksView);
        public const string DesignTasksCreate = nameof(DesignTasksCreate);
        public const string DesignTasksEdit = nameof(DesignTasksEdit);
        public const string DesignTasksFull = nameof(DesignTasksFull);
        public const string DesignNotesView = nameof(DesignNotesView);
        public const string DesignNotesCreate = nameof(DesignNotesCreate);
        public const string DesignNotesEdit = nameof(DesignNotesEdit);
        public const string DesignNotesFull = nameof(DesignNotesFull);
        /// <summary>
        /// Twin patterns have only a Create role here, with no View, Edit or Full counterpart.
        /// </summary>
        public const string DesignTwinPatternCreate = nameof(DesignTwinPatternCreate);
        public const string DesignFeedbackView = nameof(DesignFeedbackView);
        public const string DesignFeedbackCreate = nameof(DesignFeedbackCreate);
        public const string DesignFeedbackEdit = nameof(DesignFeedbackEdit);
        public const string DesignFeedbackFull = nameof(DesignFeedbackFull);
        /// <summary>
        /// Temporary patterns, coverages, part creation rules, task statuses and designer
        /// permissions each follow the full four-role set.
        /// </summary>
        public const string TemporaryPatternsView = nameof(TemporaryPatternsView);
        public const string TemporaryPatternsCreate = nameof(TemporaryPatternsCreate);
        public const string TemporaryPatternsEdit = nameof(TemporaryPatternsEdit);
        public const string TemporaryPatternsFull = nameof(TemporaryPatternsFull);
        public const string CoveragesView = nameof(CoveragesView);
        public const string CoveragesCreate = nameof(CoveragesCreate);
        public const string CoveragesEdit = nameof(CoveragesEdit);
        public const string CoveragesFull = nameof(CoveragesFull);
        public const string PartCreationRulesView = nameof(PartCreationRulesView);
        public const string PartCreationRulesCreate = nameof(PartCreationRulesCreate);
        public const string PartCreationRulesEdit = nameof(PartCreationRulesEdit);
        public const string PartCreationRulesFull = nameof(PartCreationRulesFull);
        public const string DesignerTaskStatusesView = nameof(DesignerTaskStatusesView);
        public const string DesignerTaskStatusesCreate = nameof(DesignerTaskStatusesCreate);
        public const string DesignerTaskStatusesEdit = nameof(DesignerTaskStatusesEdit);
        public const string DesignerTaskStatusesFull = nameof(DesignerTaskStatusesFull);
        /// <summary>
        /// Design imports have only View and Full, with no separate Create or Edit role.
        /// </summary>
        public const string DesignImportsView = nameof(DesignImportsView);
        public const string DesignImportsFull = nameof(DesignImportsFull);
        public const string DesignerPermissionsView = nameof(DesignerPermissionsView);
        public const string DesignerPermissionsCreate = nameof(DesignerPermissionsCreate);
        public const string DesignerPermissionsEdit = nameof(DesignerPermissionsEdit);
        public const string DesignerPermissionsFull = nameof(DesignerPermissionsFull);
    }
}
