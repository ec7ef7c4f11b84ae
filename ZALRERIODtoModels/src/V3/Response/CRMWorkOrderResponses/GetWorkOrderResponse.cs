/*
 * Describes a work order as a plain response object: customer and vehicle details, scheduling
 * dates, status, invoice state, location, and child collections of line items, parts, photos and
 * technicians. It holds data only, with no methods, so callers fill and read the properties
 * directly.
 */
using System;
using System.Collections.Generic;
using ZALRERIO.Dto.Models.Responses;

namespace ZALRERIO.Dto.Models.V3.Response.CRMWorkOrderResponses
{
    public class GetWorkOrderResponse
    {
        public int Id { get; set; }
        public long CustomerId { get; set; }
        public string? CustomerName { get; set; }
        public string? VIN { get; set; }
        public string? Description { get; set; }
        public int? Year { get; set; } = null!;
        public string? Make { get; set; } = null!;
        public string? Model { get; set; } = null!;
        public string? Color { get; set; } = null!;
        public DateTime? ScheduledDate { get; set; }
        public DateTime? DueDate { get; set; }
        public string? StockNumber { get; set; }
        public string? PONumber { get; set; }
        public string? RONumber { get; set; }
        public string? LicensePlate { get; set; }
        public string? RequestedBy { get; set; }
        public string? ParkingLocation { get; set; }
        /// <summary>
        /// A Guid, so when never set it holds Guid.Empty rather than null; the readable status name
        /// sits separately in Status.
        /// </summary>
        public Guid StatusId { get; set; }
        public string? Status { get; set; }
        public string? Type { get; set; }
        public bool IsCompletedStatus { get; set; }
        public int? InvoiceId { get; set; } = null;
        public GetWorkOrderTypeInvoicePreferencesResponse? WorkOrderTypeInvoicePreferences { get; set; }
        public bool InvoiceRaised { get; set; } = false;
        public bool InvoiceSent { get; set; } = false;
        public string? Notes { get; set; }
        public string? Location { get; set; }
        public int LocationId { get; set; }
        public bool IsLocationInactive { get; set; } = false;
        public bool Inactive { get; set; } = false;
        public DateTime CreatedDate { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public int? CRMDealId { get; set; }
        public string? Bay { get; set; }
        /// <summary>
        /// Durations are whole minutes and stay null when unknown, which is distinct from zero.
        /// </summary>
        public int? MakeReadyInMinutes { get; set; }
        public int? DeliveryTimeInMinutes { get; set; }
        /// <summary>
        /// The null! initializer only quiets nullable warnings: the work order type and the three
        /// lists below start as null and must be assigned before use.
        /// </summary>
        public GetWorkOrderWorkOrderTypeResponse WorkOrderType { get; set; } = null!;
        /// <summary>
        /// Unlike the lists below, these two are declared nullable and may legitimately be absent.
        /// </summary>
        public List<KeyValuePairResponse>? ItemTechnicians { get; set; }
        public List<KeyValuePairResponse>? PartTechnicians { get; set; }
        public List<GetWorkOrderLineItemsResponse> LineItems { get; set; } = null!;
        public List<GetWorkOrderPhotoResponse> Photos { get; set; } = null!;
        public List<GetWorkOrderLinePartsResponse> LineParts { get; set; } = null!;
    }
}
