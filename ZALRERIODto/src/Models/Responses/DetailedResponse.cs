/*
 * Base response plus a NotFound flag, letting callers tell a missing item apart from another
 * failure.
 */
namespace ZALRERIO.Dto.Models.Responses
{
    public class DetailedResponse : BaseResponse
    {
        public bool NotFound { get; set; }
        public DetailedResponse() : base() { }

        public DetailedResponse(bool success) : base(success) { }

        public DetailedResponse(string errorMessage) : base(errorMessage) { }

        /// <summary>
        /// Only this constructor sets NotFound; the others leave it false.
        /// </summary>
        public DetailedResponse(bool notFound, bool success, string errorMessage = null)
        {
            NotFound = notFound;
            Success = success;
            ErrorMessage = errorMessage;
        }
    }
}
