/*
 * Declares an enum with no named values; its default is zero.
 */
namespace ZALRERIO.Dto.Models.Responses.PriceColumnResponses
{
    public enum PriceColumnSystemColumnEnum
    {
    }
}
