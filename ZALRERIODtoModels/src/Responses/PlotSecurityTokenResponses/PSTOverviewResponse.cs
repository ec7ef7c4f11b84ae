/*
 * Summarises one credit and the debits drawn against it. RemainingTokens is not stored: it is
 * worked out from Amount and the Debits sequence each time it is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ZALRERIO.Dto.Models.Responses.PlotSecurityTokenResponses
{
    /// <inheritdoc />
    /// <summary>
    /// Summary model to review the PST assets.
    /// </summary>
    public class PSTOverviewResponse
    {
        /// <summary>
        /// [Key] marks CreditId as the identifying property for tools that read DataAnnotations,
        /// such as Entity Framework.
        /// </summary>
        [Key]
        public Guid CreditId { get; set; }
        public decimal Amount { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime ExpiresAt { get; set; }
        public int PSTTypeId { get; set; }
        public string PSTTypeDescription { get; set; }
        public string InvoiceNumber { get; set; }
        public int AdjustmentTypeId { get; set; }
        public string AdjustmentDescription { get; set; }
        public decimal RemainingTokens
        {
            // Adds every DebitAmount to Amount, so a debit lowers the total only when it is
            // negative: Amount 100 with debits -30 and -20 gives 50. Null or empty Debits gives
            // Amount unchanged. Debits is enumerated twice, once by Any and once by Sum.
            get => Debits != null && Debits.Any() ? Amount + Debits.Sum(x => x.DebitAmount) : Amount;
            // The empty setter lets a serializer assign the property without effect; the value is
            // always recomputed on read.
            set { }
        }

        public IEnumerable<Debit> Debits { get; set; }
    }

    public class Debit
    {
        /// <summary>
        /// Usually represents the PlotID of the patch.
        /// </summary>
        public Guid DebitId { get; set; }

        public decimal DebitAmount { get; set; }

        public DateTime AdjustmentDate { get; set; }

        public string PartNumber { get; set; }

        public int? PlotId { get; set; }

        public int DebitAdjustmentTypeId { get; set; }

        public string DebitAdjustmentDescription { get; set; }

        public string Description { get; set; }

        public string AdjustingUsername { get; set; }
    }
}
