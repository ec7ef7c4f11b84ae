/*
 * Maps the OData JSON envelope onto properties through System.Text.Json: "value" to Items, plus
 * the context, the total count and the next page link, each null when the payload omits it.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace ZALRERIO.Dto.Models.Responses
{
    public class ODataResponse<T>
    {
        [JsonPropertyName("value")]
        public List<T> Items { get; set; }
        [JsonPropertyName("@odata.context")]
        public string Context { get; set; }
        [JsonPropertyName("@odata.count")]
        public int? Count { get; set; }
        [JsonPropertyName("@odata.nextLink")]
        public string NextLink { get; set; }
    }
}
