/*
 * Describes one user pattern: owner name, part number and optional part id, description, share and
 * modify flags, and a creation time kept as DateTimeOffset so its offset is preserved.
 */
using System;

namespace ZALRERIO.Dto.Models.Responses.UserPatternResponses
{
    public class UserPatternResponse
    {
        public int Id { get; set; }
        public string OwnerCustomerName { get; set; }
        public string PartNumber { get; set; }
        public int? PartId { get; set; }
        public string Description { get; set; }
        public bool IsShared { get; set; }
        public bool CanModify { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
    }
}
