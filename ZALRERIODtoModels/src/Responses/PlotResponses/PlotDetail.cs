/*
 * Holds one plot record as a flat set of settable values: ids, access fee figures and credits,
 * material cost and size, plot size and date, and the order, vehicle, user, customer and location
 * details attached to it. Most money and size fields are nullable, so an absent value arrives as
 * null, while Id, PlotDate, PlotLength, PlotWidth and SqFtCutbank are value types that read as
 * zero or DateTime.MinValue when never set.
 */
using System;

namespace ZALRERIO.Dto.Models.Responses.PlotResponses
{
    public class PlotDetail
    {
        public int Id { get; set; }
        /// <summary>
        /// Fee fields are decimal? while plot size is double, so any arithmetic mixing them needs
        /// an explicit conversion.
        /// </summary>
        public decimal? OriginalAccessFee { get; set; }
        public decimal? AccessFeeMiscutCredit { get; set; }
        public decimal? AccessFeeTrialCredit { get; set; }
        public decimal? AccessFeeAdjustment { get; set; }
        public string Installer { get; set; }
        public int? JobId { get; set; }
        public decimal? MaterialCost { get; set; }
        public decimal? MaterialLength { get; set; }
        public decimal? MaterialWidth { get; set; }
        public string Note { get; set; }
        public string PartNumber { get; set; }
        public DateTime PlotDate { get; set; }
        public double PlotLength { get; set; }
        public double PlotWidth { get; set; }
        public string PoroNumber { get; set; }
        public string RollId { get; set; }
        public decimal SqFtCutbank { get; set; }
        public double? SqFt { get; set; }
        public string StockNumber { get; set; }
        public string Username { get; set; }
        public string Vin { get; set; }
        public string WorkOrder { get; set; }
        public string MakeModel { get; set; }
        public int? SubscriptionBillId { get; set; }
        public string Customer { get; set; }
        public int? LocationId { get; set; }

        public string LocationName { get; set; }
        public int? WorkOrderId { get; set; }
    }
}
