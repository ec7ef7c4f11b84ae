namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerAddendumRequests;

/// <summary>
/// Carries the same fields as GenerateAddendumRequest, plus the total, QR code URL and PDF path of
/// an addendum that has already been produced.
/// </summary>
public class AddAddendumRequest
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
    /// <summary>
    /// Addendum Items Total
    /// </summary>
    public decimal? AddendumItemsTotal { get; set; }
    /// <summary>
    /// QRCode URL
    /// </summary>
    public string QRCodeUrl { get; set; }
    /// <summary>
    /// PDF Path
    /// </summary>
    public string PdfPath { get; set; }
}

/// <summary>
/// This type is shared by AddAddendumRequest and GenerateAddendumRequest, so a change here affects
/// both. Year and MSRP are nullable, and every string may be null.
/// </summary>
public class VehicleInfo
{
    /// <summary>
    /// Vehicle VIN
    /// </summary>
    public string VIN { get; set; }
    /// <summary>
    /// Vehicle Make
    /// </summary>
    public string Make { get; set; }
    /// <summary>
    /// Vehicle Model
    /// </summary>
    public string Model { get; set; }
    /// <summary>
    /// Vehicle Year
    /// </summary>
    public int? Year { get; set; }
    /// <summary>
    /// Vehicle Trim
    /// </summary>
    public string Trim { get; set; }
    /// <summary>
    /// Vehicle Stock Number
    /// </summary>
    public string StockNumber { get; set; }
    /// <summary>
    /// Vehicle MSRP
    /// </summary>
    public decimal? MSRP { get; set; }
}
