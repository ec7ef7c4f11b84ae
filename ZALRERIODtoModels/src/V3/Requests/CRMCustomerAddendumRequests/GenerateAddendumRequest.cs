namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerAddendumRequests;

/// <summary>
/// Same shape as the first five fields of AddAddendumRequest. Keep the two types in step when
/// fields change.
/// </summary>
public class GenerateAddendumRequest
{
    /// <summary>
    /// Vehicle Information
    /// </summary>
    public VehicleInfo Vehicle { get; set; }
    /// <summary>
    /// Addendum Template Id
    /// </summary>
    public Guid AddendumTemplateId { get; set; }
    /// <summary>
    /// CRM Customer Id
    /// </summary>
    public long? CRMCustomerId { get; set; }
    /// <summary>
    /// WorkOrderId
    /// </summary>
    public int? WorkOrderId { get; set; }
    /// <summary>
    /// Addendum Item Ids
    /// </summary>
    public List<long> AddendumItemsIds { get; set; }
}
