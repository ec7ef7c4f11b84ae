namespace ZALRERIO.Dto.Models.Responses.QueueResponses
{
    /// <inheritdoc />
    /// <summary>
    /// Response object indicating if queue belongs to a location
    /// </summary>
    public class QueueResponse : BaseResponse
    {

    }
}
