/*
 * Describes a roll template for one location: SKU, description, decimal width, length and default
 * cost, an active flag and an integer reorder point.
 */
namespace ZALRERIO.Dto.Models.Responses.RollInventoryResponses
{
    public class CustomerRollTemplateResponse
    {
        public decimal DefaultRollCost { get; set; }
        public string Description { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public decimal Length { get; set; }
        public int LocationId { get; set; }
        public int ReOrderPoint { get; set; }
        public string RollSKU { get; set; }
        public decimal Width { get; set; }
    }
}
