using System;

namespace PartsDesignControl
{
    /// <summary>
    /// Debug switches named by string. A condition is set when it is listed in the environment
    /// variable PDC_DEBUG_CONDITIONS (separated by commas or semicolons).
    /// </summary>
    public static class PDCDebugConditions
    {
        public static bool IsConditionSet(string condition)
        {
            // Read again on every call, so changes to the process environment take effect at once.
            string set = Environment.GetEnvironmentVariable("PDC_DEBUG_CONDITIONS");
            if (string.IsNullOrEmpty(set))
                return false;
            // Entries are trimmed and compared without case, so "Foo; bar" sets "BAR".
            foreach (string c in set.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                if (string.Equals(c.Trim(), condition, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }
}
