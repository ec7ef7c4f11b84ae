/*
 * Request body for a new item: active flag, sort order, SKU, a quantity switch, description, and
 * the fields that set technician commission and tracking.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using ZALRERIO.Dto.Common.Enums;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMItemRequests
{
    public class AddCRMItemRequest
    {
        public bool Inactive { get; set; }
        public int SortOrder { get; set; }
        public string SKU { get; set; }
        public bool AllowQuantity { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Each of the three nullable rate fields below is linked to one commission type; nothing
        /// here forces only the one matching CommissionTypeId to be set, so several may arrive
        /// filled or all null.
        /// </summary>
        public int CommissionTypeId { get; set; }
        /// <summary>
        /// Maps to <see cref="EnCRMCommissionType.FlagHours"/>
        /// </summary>
        public decimal? FlagHours { get; set; }
        /// <summary>
        /// Maps to <see cref="EnCRMCommissionType.PieceOfWork"/>
        /// </summary>
        public decimal? PieceOfWork { get; set; }
        /// <summary>
        /// Maps to <see cref="EnCRMCommissionType.PercentageOfTicket"/>
        /// </summary>
        public decimal? PercentageOfTicket { get; set; }
        public int TechTrackingTypeId { get; set; }
        /// <summary>
        /// ServiceTypeId is nullable, unlike TechTrackingTypeId, so an item can be sent without a
        /// service type.
        /// </summary>
        public int? ServiceTypeId { get; set; }
    }
}
