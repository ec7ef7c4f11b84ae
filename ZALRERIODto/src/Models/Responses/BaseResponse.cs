/*
 * Carries a success flag and an error message; every constructor that receives only messages marks
 * the response as failed.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZALRERIO.Dto.Models.Responses
{
    public class BaseResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public BaseResponse() { }

        public BaseResponse(bool success)
        {
            Success = success;
        }

        public BaseResponse(IEnumerable<string> modelStateErrorMessages)
        {
            Success = false;
            // Duplicates are dropped and the rest joined by spaces, so ["Id required", "Id
            // required", "Bad name"] gives "Id required Bad name"; an empty list gives an empty
            // message.
            ErrorMessage = string.Join(" ", modelStateErrorMessages.Distinct());
        }

        public BaseResponse(string errorMessage)
        {
            ErrorMessage = errorMessage;
            Success = false;
        }

        public BaseResponse(bool success, string errorMessage)
        {
            Success = success;
            ErrorMessage = errorMessage;
        }
    }
}
