/*
 * Describes a custom pattern entry. The access fee, display fee and PartId are all held as
 * strings, and PatternData is text rather than the byte array that GetPatternResponse uses.
 */
using System;

namespace ZALRERIO.Dto.Models.Responses.UserPatternResponses
{
    public class CustomPatternModel
    {
        public string AccessFee { get; set; }
        public bool AllowShare { get; set; }
        public string CopyFlag { get; set; }
        public DateTime CreationDate { get; set; }
        public string DisplayFee { get; set; }
        /// <summary>
        /// MyPattern and AllowShare are plain values set by the producer; nothing in this type
        /// derives them.
        /// </summary>
        public bool MyPattern { get; set; }
        public string Owner { get; set; }
        public string PartDescription { get; set; }
        public string PartId { get; set; }
        public string PartNumber { get; set; }
        public string PatternData { get; set; }
        public int PatternId { get; set; }
        public string RevisionDescription { get; set; }
        public string Type { get; set; }
    }
}
