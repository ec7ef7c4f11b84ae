/*
 * Plain data shapes for a country and for a state or region, each with an integer id, a name and a
 * code.
 */
namespace ZALRERIO.Dto.Common
{
    public class CountryResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ZipValidateExpression { get; set; }
        public string Code { get; set; }
        public bool LegacyVehicleWarrantyRegistration { get; set; }
    }

    public class StateRegionResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
    }
}
