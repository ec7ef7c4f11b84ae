/*
 * Turns a Refit response into one error string, trying in order the parsed Result's ErrorMessage,
 * then the error body parsed as a Result, then the HTTP status line.
 */
using Newtonsoft.Json;
using Refit;
using System.Diagnostics.CodeAnalysis;
using ZALRERIO.Dto.Models;

namespace ZALRERIO.Api.DAPClient
{
    public static class Extensions
    {
        /// <summary>
        /// Returns the exception's own message when there is no body, the body is not valid JSON,
        /// or it parses to null.
        /// </summary>
        private static string GetDetailedErrorMessage(this ApiException ex)
        {
            if (!ex.HasContent)
            {
                return ex.Message;
            }

            Result<object>? result;
            try
            {
                result = JsonConvert.DeserializeObject<Result<object>>(ex.Content!);
            }
            catch (JsonException)
            {
                return ex.Message;
            }

            if (result == null)
            {
                return ex.Message;
            }

            // This can be null if the body parsed but held no message; callers then fall through
            // to the status line.
            return result.ErrorMessage!;
        }

        public static string? GetAnyErrorMessage<T>(this ApiResponse<Result<T>> result) 
        {
            string? errorMessage = result.Content?.ErrorMessage;
            // Error is used only when it is an ApiException; any other error goes straight to the
            // status line.
            if (errorMessage == null) errorMessage = (result.Error as ApiException)?.GetDetailedErrorMessage();
            // For example, a 404 with reason "Not Found" yields "HTTP 404 Not Found".
            if (errorMessage == null) errorMessage = $"HTTP {(int)result.StatusCode} {result.ReasonPhrase}";
            return errorMessage;
        }

        public static string? GetErrorMessage(this ApiResponse<Result> result)
        {
            string? errorMessage = result.Content?.ErrorMessage;
            if (errorMessage == null) errorMessage = (result.Error as ApiException)?.GetDetailedErrorMessage();
            if (errorMessage == null) errorMessage = $"HTTP {(int)result.StatusCode} {result.ReasonPhrase}";
            return errorMessage;
        }
    }
}
