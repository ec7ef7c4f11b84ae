/*
 * Carries a single refresh token string, which stays null until set.
 */
namespace ZALRERIO.Dto.Models.Requests.TokenRequests
{
    public class RefreshTokenForUser
    {
        public string RefreshToken { get; set; }
    }
}
