/*
 * Holds three row types for roll inventory: a roll with its cost, date added, length and length on
 * hand; one history adjustment; and a SKU entry. Each type marks a Guid property with [Key] for
 * DataAnnotations-aware tools.
 */
using System;

namespace ZALRERIO.Dto.Models.Responses.RollInventoryResponses
{
    public class RollsDetails
    {
        public decimal Cost { get; set; }

        public DateTime DateAdded { get; set; }

        public decimal Length { get; set; }

        /// <summary>
        /// LengthOnHand sits beside the full Length, and nothing in this type keeps it at or below
        /// Length.
        /// </summary>
        public decimal LengthOnHand { get; set; }

        [System.ComponentModel.DataAnnotations.Key]
        public Guid RollGuid { get; set; }

        public string RollId { get; set; }

        public string RollStatus { get; set; }
    }

    public class RollHistory
    {
        public string AdjustedByUser { get; set; }

        public decimal AdjustmentAmount { get; set; }

        public DateTime AdjustmentDate { get; set; }

        [System.ComponentModel.DataAnnotations.Key]
        public Guid AdjustmentGuid { get; set; }

        public string AdjustmentReason { get; set; }

        public string AdjustmentType { get; set; }
    }
    
    public class RollSkusResponse
    {
       [System.ComponentModel.DataAnnotations.Key]
        public Guid Id { get; set; }
        public string Sku { get; set; }
    }
}
