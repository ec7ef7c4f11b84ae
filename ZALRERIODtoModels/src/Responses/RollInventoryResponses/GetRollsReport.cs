/*
 * Carries an inventory report: a list of GetRollResponse rows and a decimal Total that is set by
 * whoever builds the report and is not computed from the rows here.
 */
using System.Collections.Generic;

namespace ZALRERIO.Dto.Models.Responses.RollInventoryResponses
{
    public class GetRollsReport
    {
        public IList<GetRollResponse> Rolls { get; set; }

        public decimal Total { get; set; }
    }

    public class GetRollResponse
    {
        /// <summary>
        /// Id is the [Key] for DataAnnotations-aware tools; ReOrderPoint is nullable here, unlike
        /// in the roll template types.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }
        public decimal AverageCost { get; set; }
        public string Description { get; set; }
        public decimal QuantityOnHand { get; set; }
        public int? ReOrderPoint { get; set; }
        public string SKU { get; set; }
        public decimal SqFootOnHand { get; set; }
        public decimal ValueOnHand { get; set; }
        public decimal Width { get; set; }
        public decimal Length { get; set; }
        public decimal DefaultCost { get; set; }
    }
}
