/*
 * Request body bundling template, vehicle info and item text as plain strings for building a PDF.
 */
namespace ZALRERIO.Dto.Models.V3.Requests.CRMCustomerAddendumRequests
{
    public class GenerateAddendumTemplatePdfRequest
    {
        public string Template { get; set; }
        public string AddendumVehicleInfo { get; set; }
        public string AddendumItems { get; set; }
        /// <summary>
        /// TemplateVersion falls back to 5 whenever a caller or deserializer leaves it unset.
        /// </summary>
        public int TemplateVersion { get; set; } = 5;
    }
}
