/*
 * Two data shapes: a property change made of a name, a current value and a new value, and a tax
 * code audit record that repeats that triple alongside the audit type, its display text, a
 * timestamp, a user id and a user name.
 */
using ZALRERIO.Dto.Enums;

namespace ZALRERIO.Dto.Models.V3.Requests.CRMTaxCodeRequests
{
    public class AuditEntryRequest
    {
        public string PropertyName { get; set; }
        public string CurrentValue{ get; set; }
        public string NewValue { get; set; }
    }

    public class GetCRMTaxCodeAuditResponse
    {
        public long Id { get; set; }
        public int CRMTaxCodeId { get; set; }
        /// <summary>
        /// AuditType holds the enum value while AuditTypeDisplay carries separate text; nothing
        /// here keeps the two in step.
        /// </summary>
        public EnTaxCodeAuditTypes AuditType { get; set; }
        public string AuditTypeDisplay { get; set; }
        public DateTime Timestamp { get; set; }
        public int UserId { get; set; }
        public string User { get; set; }
        public string PropertyName { get; set; }
        public string CurrentValue { get; set; }
        public string NewValue { get; set; }
        public string Description { get; set; }
    }


}
