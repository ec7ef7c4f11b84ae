/*
 * Result<T> wraps an operation's outcome as a response, a success flag and an error message, and
 * the non-generic Result does the same without a response. Static helpers wrap the constructors.
 */
using System;

namespace ZALRERIO.Dto.Models
{
    public class Result<T>
    {
        public Result() { }

        /// <summary>
        /// For a value type T the null test is always true, so new Result&lt;int&gt;(0) counts as a
        /// success; a null reference gives a failure with no message.
        /// </summary>
        public Result(T response)
        {
            Response = response;
            // If a response is provided, it is automatically considered a successful response.
            Success = response != null;
        }

        public Result(string errorMessage)
        {
            Response = default;
            // Whenever using this constructor, we assume this is never a success.
            Success = false;
            ErrorMessage = errorMessage;
        }

        public Result(Exception ex, bool errorInnerException = false)
        {
            // A null exception throws ArgumentNullException before any field is set.
            ex = ex ?? throw new ArgumentNullException(nameof(ex));

            Success = false;
            Response = default;
            // With the flag set, the inner exception's message is used, falling back to the outer
            // one when there is no inner exception.
            ErrorMessage = errorInnerException ? ex.InnerException?.Message ?? ex.Message : ex.Message;
        }

        /// <summary>
        /// Takes all three values as given, without checking them against each other.
        /// </summary>
        public Result(T response, bool success, string errorMessage)
        {
            Response = response;
            Success = success;
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; set; }
        public T Response { get; set; }
        public bool Success { get; set; }

        /// <summary>
        /// Always reports the outer exception's message, since the inner-exception flag keeps its
        /// default.
        /// </summary>
        public static Result<T> FromEx(Exception ex)
        {
            return new Result<T>(ex);
        }

        public static Result<T> WithErrorMessage(string errorMessage)
        {
            return new Result<T>(errorMessage);
        }

        public static Result<T> WithResponse(T response)
        {
            return new Result<T>(response);
        }
    }

    public class Result
    {
        public string ErrorMessage { get; set; }
        public bool Success { get; set; }

        public Result() { }

        public Result(Exception ex, bool errorInnerException = false)
        {
            ErrorMessage = errorInnerException ? ex.InnerException?.Message ?? ex.Message : ex.Message;
            Success = false;
        }

        public Result(bool success, string errorMessage = null)
        {
            Success = success;
            ErrorMessage = errorMessage;
        }

        public Result(string errorMessage)
        {

            Success = false;
            ErrorMessage = errorMessage;
        }

        public static Result FromEx(Exception ex)
        {
            return new Result(ex);
        }

        public static Result WithErrorMessage(string message)
        {
            return new Result(message);
        }

        public static Result WithSuccess()
        {
            return new Result(true);
        }
    }
}
