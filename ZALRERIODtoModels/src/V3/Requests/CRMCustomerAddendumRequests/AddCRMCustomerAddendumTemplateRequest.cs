namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerAddendumRequests;

/// <summary>
/// TemplateVersion is a plain int with no initializer, so it is 0 when omitted.
/// GenerateAddendumTemplatePdfRequest uses 5 instead.
/// </summary>
public class AddCRMCustomerAddendumTemplateRequest
{
    /// <summary>
    /// Name
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Template Content
    /// </summary>
    public string TemplateContent { get; set; }
    /// <summary>
    /// CRM Customer ID
    /// </summary>
    public long? CRMCustomerId { get; set; }
    /// <summary>
    /// Template Version
    /// </summary>
    public int TemplateVersion { get; set; }
}
