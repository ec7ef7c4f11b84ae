namespace ZALRERIO.Dto.Models.Requests.TokenRequests
{
    public class RefreshTokenForUser
    {
    }
}
