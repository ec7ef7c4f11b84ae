/*
 * An id and name pair, with an integer id or, in the generic form, an id of any type.
 */
namespace ZALRERIO.Dto.Models.Responses
{
    public class KeyValuePairResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }

    }

    public class KeyValuePairResponse<T>
    {
        public T Id { get; set; }
        public string Name { get; set; }

    }
}
