/*
 * Grid layout choice: Standard is 1, Compact 2; zero is unnamed.
 */
namespace PartsDesignControl.Nesting.Domain.ValueObjects
{
    public enum GridType
    {
        Standard = 1,
        Compact = 2,
    }
}
