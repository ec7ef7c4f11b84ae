using System.Reflection;

namespace DAP_WPF.Services {
    /// <summary>
    /// Excluded from renaming so member names keep their spelling at run time. Values start at 1,
    /// so default(EnEditPattern) is 0 and matches no member.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true)]
    public enum EnEditPattern {
        /// <summary>
        /// Separate pattern that will get imported into the existing pattern; can be new pattern or existing pattern
        /// </summary>
        OpenPattern = 1,
        /// <summary>
        /// Open the existing pattern and import a new pattern into the existing pattern
        /// </summary>
        ImportPatterIntoExisting = 2,
        /// <summary>
        /// Open the new dxf pattern and import a new pattern into the new pattern
        /// </summary>
        ImportPatternIntoNew = 3
    }
}
