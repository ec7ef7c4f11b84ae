/*
 * Maps an integer id, marked as the key, to an inventory SKU string.
 */
namespace ZALRERIO.Dto.Models.Responses.RollInventoryResponses
{
    public class InventorySkusResponse
    {
       [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }
        public string Sku { get; set; }
    }
}
