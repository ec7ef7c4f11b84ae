/*
 * An integer id with a name; unrelated to the framework's generic KeyValuePair.
 */
namespace ZALRERIO.Dto.Models
{
    public class KeyValuePair
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
