/*
 * Adds the full pricing setup of one price column to PriceColumnBase: currency, adjustment amount
 * and rounding, and paired include flags and markups for access fee, labor profile, parent column,
 * material and square-foot costs.
 */
using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.Responses.PriceColumnResponses
{
    public class GetPriceColumnResponse : PriceColumnBase
    {
        public int? CurrencyId { get; set; }
        public string Currency { get; set; }
        public double AdjustmentAmount { get; set; }
        public int RoundDecimals { get; set; }
        /// <summary>
        /// IncludeAccessFee is bool?, so null is a third state distinct from false, unlike the
        /// other include flags here.
        /// </summary>
        public bool? IncludeAccessFee { get; set; }
        public bool IncludeLaborCost { get; set; }
        public int? LaborProfileId { get; set; }
        public double LaborProfileMarkup { get; set; }
        public bool IncludeParentColumn { get; set; }
        /// <summary>
        /// ParentPriceColumnId is nullable and may be null even when IncludeParentColumn is true;
        /// this type does not tie the two together.
        /// </summary>
        public int? ParentPriceColumnId { get; set; }
        public double ParentMarkup { get; set; }
        public bool IncludeMaterialCost { get; set; }
        public double MaterialMarkup { get; set; }
        public IList<PriceColumnMaterials> Materials { get; set;}
        public bool IncludeSqftMaterialCost { get; set; }
        public double? SqftPPFMarkup { get; set; }
        public double? SqftWindowFilmMarkup { get; set; }
    }

    public class PriceColumnMaterials
    {
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public int MaterialId { get; set; }
        public string Category { get; set; }
        public string Material { get; set; }
    }
}
