using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerAddendumRequests;

/// <summary>
/// Add CRM Customer Addendum Item Request
/// </summary>
public class AddCRMCustomerAddendumItemRequest
{
    /// <summary>
    /// SKU
    /// </summary>
    public string SKU { get; set; }
    /// <summary>
    /// Description
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// Price
    /// </summary>
    public decimal Price { get; set; }
        /// <summary>
    /// CRM Item Id
    /// </summary>
    public int?  CRMItemId { get; set; }
}
