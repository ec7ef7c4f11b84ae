/*
 * Lists price columns through PriceColumnBase, the shared set of id, name, comment, visibility,
 * read-only flag and ordinal that GetPriceColumnResponse extends with pricing settings.
 */
using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.Responses.PriceColumnResponses
{
    public class GetAllPriceColumnsResponse
    {
        public IList<PriceColumnBase> PriceColumns { get; set; }
    }

    public class PriceColumnBase
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public bool IsVisible { get; set; }
        public bool IsReadOnly { get; set; }
        public int Ordinal { get; set; }
    }
}
