/*
 * Describes one plot log entry with settable values. It differs from a plain data holder only in
 * PlotLength and PlotWidth, whose getters round the stored value to two decimal places while their
 * setters keep it unrounded.
 */
using System;

namespace ZALRERIO.Dto.Models.Responses.PlotResponses
{
    /// <summary>
    /// Plot related to a device
    /// </summary>
    public class PlotLogsResponse
    {
        public decimal? AccessFeeAdjustment { get; set; }
        public decimal? AccessFeeMiscutCredit { get; set; }

        public decimal? AccessFeeTrialCredit { get; set; }

        public int Id { get; set; }

        public string Installer { get; set; }

        public int? JobId { get; set; }
        /// <summary>
        /// These material values are non-nullable decimals, unlike in PlotDetail, so a missing
        /// value reads as 0.
        /// </summary>
        public decimal MaterialCost { get; set; }
        public decimal MaterialLength { get; set; }
        public decimal MaterialWidth { get; set; }

        public bool MiscutsLocked { get; set; }

        public string Note { get; set; }

        public decimal? OriginalAccessFee { get; set; }

        public string PartAllotment { get; set; }

        public string PartNumber { get; set; }

        public DateTime PlotDate { get; set; }

        /// <summary>
        /// This backing field keeps full precision and only the getter rounds, so reading the
        /// property and writing it back drops digits past two places.
        /// </summary>
        private double plotLength;

        public double PlotLength
        {
            // Math.Round with no mode rounds midpoints to even: a stored 12.3456 reads as 12.35,
            // and a stored 2.125 reads as 2.12.
            get { return Math.Round(plotLength, 2); }
            set { plotLength = value; }
        }

        public string PlotType { get; set; }

        private double plotWidth;

        public double PlotWidth
        {
            get { return Math.Round(plotWidth, 2); }
            set { plotWidth = value; }
        }

        public string PoroNumber { get; set; }

        public string RollId { get; set; }

        public decimal SqFtCutBank { get; set; }
        public int StationId { get; set; }
        public string StockNumber { get; set; }

        public int UserId { get; set; }
        public string UserName { get; set; }

        public string Vin { get; set; }

        public string WorkOrder { get; set; }
    }
}
