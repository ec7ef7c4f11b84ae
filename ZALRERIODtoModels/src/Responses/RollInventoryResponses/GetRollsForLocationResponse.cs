/*
 * Lists a roll type offered at a location, with the same shape as CustomerRollTemplateResponse
 * except that it has no LocationId and uses the names SKU and DefaultCost.
 */
namespace ZALRERIO.Dto.Models.Responses.RollInventoryResponses
{
    public class GetRollsForLocationResponse
    {
        public decimal DefaultCost { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public decimal Length { get; set; }
        public int ReOrderPoint { get; set; }
        public string SKU { get; set; }
        public decimal Width { get; set; }
    }
}
