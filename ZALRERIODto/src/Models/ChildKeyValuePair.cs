/*
 * Adds an optional parent id to the id and name pair; null means no parent.
 */
namespace ZALRERIO.Dto.Models
{
    public class ChildKeyValuePair : KeyValuePair
    {
        public int? ParentId { get; set; }
    }
}
