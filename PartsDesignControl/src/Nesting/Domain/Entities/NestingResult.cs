using System;
using System.Collections.Generic;
using PartsDesignControl.Nesting.Domain.Enums;

namespace PartsDesignControl.Nesting.Domain.Entities
{
    /// <summary>
    /// What a nesting run placed where, and what it could not place.
    /// </summary>
    public class NestingResult
    {
        /// <summary>
        /// The sheets laid out, each with its placements.
        /// </summary>
        public List<NestedSheet> NestedSheets { get; } = new List<NestedSheet>();

        /// <summary>
        /// Single parts that found no place.
        /// </summary>
        public List<PartQuantity> UnnestedParts { get; } = new List<PartQuantity>();

        /// <summary>
        /// Parts and clusters placed on all sheets.
        /// </summary>
        public int TotalPartsNested
        {
            // Summed afresh on each read; zero when no sheet was laid out.
            get
            {
                int total = 0;
                foreach (var sheet in NestedSheets)
                {
                    // The count the engine read for the sheet.
                    total += sheet.PartsNested;
                }

                return total;
            }
        }

        /// <summary>
        /// Area of the placed parts in percent of the area of the sheets used.
        /// </summary>
        public double Utilization { get; set; }

        /// <summary>
        /// Layouts the engine tried before keeping this one.
        /// </summary>
        public int TrialsRun { get; set; }

        /// <summary>
        /// NestLibEngine does not set this or EndTime.
        /// </summary>
        public NestingStrategyType StrategyUsed { get; set; }

        public DateTime EndTime { get; set; }
    }
}
