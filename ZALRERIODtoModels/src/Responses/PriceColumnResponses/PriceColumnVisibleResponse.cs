/*
 * Gives a client what it needs to price with one visible price column: include flags and markups,
 * labor profile rates, rounding, a nested parent column, and breakdowns by material size, coverage
 * class, difficulty and access fee modifier. The breakdown types nest: a material holds its sizes,
 * a category holds its difficulty rates, and ParentPriceColumn is itself a
 * PriceColumnVisibleResponse, so a chain of parents is serialized as nested objects.
 */
using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.Responses.PriceColumnResponses
{
    public class PriceColumnVisibleResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string CurrencySymbol { get; set; }
        public bool SystemColumn { get; set; }
        public PriceColumnSystemColumnEnum SystemColumnType { get; set; }
        public bool IncludeMaterialCost { get; set; }
        public double MaterialMarkup { get; set; }
        public bool IncludeLaborCost { get; set; }
        public double LaborMarkup { get; set; }
        public bool? IncludeAccessFee { get; set; }
        public bool IncludeParentColumn { get; set; }
        public double ParentMarkup { get; set; }
        /// <summary>
        /// Walking ParentPriceColumn ends at the first null; the type sets no limit on how long the
        /// chain is.
        /// </summary>
        public PriceColumnVisibleResponse ParentPriceColumn { get; set; }
        public int PlotManagementMethodId { get; set; }
        public int RoundDecimals { get; set; }
        public double AdjustmentAmount { get; set; }
        public decimal LaborProfileHourlyRate { get; set; }
        /// <summary>
        /// LaborProfileUseHourly, LaborProfileUseCoverage and LaborProfileUseFlagHours are
        /// independent bools, so several may be true at once.
        /// </summary>
        public bool LaborProfileUseHourly { get; set; }
        public bool LaborProfileUseCoverage { get; set; }
        public bool LaborProfileUseFlagHours { get; set; }

        public IEnumerable<PriceColumnVisibleMaterials> MaterialsBreakdown { get; set; }

        /// <summary>
        /// Each coverage entry maps a coverage class id to a decimal rate.
        /// </summary>
        public IEnumerable<PriceColumnVisibleCoverageClassRates> CoverageClassRates { get; set; }

        public IEnumerable<PriceColumnVisibleDifficultyHours> DifficultyHours { get; set; }

        public IEnumerable<PriceColumnVisibleAccessFeeModifiers> AccessFeeModifiers { get; set; }

        public bool IncludeSqftMaterialCost { get; set; }
        public double? SqftPPFMarkup { get; set; }
        public double? SqftWindowFilmMarkup { get; set; }
    }

    public class PriceColumnVisibleMaterials
    {
        public int MaterialId { get; set; }
        public int CategoryId { get; set; }
        public bool IsSheet { get; set; }
        public List<PriceColumnVisibleMaterialSizes> MaterialSizes { get; set; }
    }

    public class PriceColumnVisibleMaterialSizes
    {
        /// <summary>
        /// Material size values use decimal, while the column markups above use double, so
        /// combining them needs a conversion.
        /// </summary>
        public decimal Width { get; set; }
        public decimal Length { get; set; }
        public decimal Cost { get; set; }
    }

    public class PriceColumnVisibleCoverageClassRates
    {
        public int CoverageClassId { get; set; }
        public decimal Rate { get; set; }
    }

    public class PriceColumnVisibleDifficultyHours
    {
        public int CategoryId { get; set; }
        public List<PriceColumnVisibleDifficulty> DifficultyHours { get; set; }
    }

    public class PriceColumnVisibleDifficulty
    {
        public int Difficulty { get; set; }
        public decimal Rate { get; set; }
    }
    
    public class PriceColumnVisibleAccessFeeModifiers
    {
        public int Id { get; set; }
        public int? CategoryId { get; set; }
        /// <summary>
        /// PartNumberExpression is kept as a plain string, LogicalOrder is an integer order among
        /// modifiers, and CategoryId may be null.
        /// </summary>
        public string PartNumberExpression { get; set; }
        public int LogicalOrder { get; set; }
        public double Base { get; set; }
        public double Access { get; set; }
        public double Size { get; set; }
    }
}
