/*
 * Pairs a user's numeric id with the username shown for it.
 */
namespace ZALRERIO.Dto.Models.Responses.PlotResponses
{
    public class UserInfo
    {
        public int Id { get; set; }
        public string Username { get; set; }
    }
}
