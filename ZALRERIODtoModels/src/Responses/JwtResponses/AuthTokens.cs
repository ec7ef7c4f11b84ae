/*
 * Pairs a JWT string with a refresh token string in one object.
 */
namespace ZALRERIO.Dto.Models.Responses.JwtResponses
{
    public class AuthTokens
    {
        public string JWTToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
