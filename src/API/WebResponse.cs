using System;
using System.Json;

namespace CYDEVEX.API
{
    /// <summary>
    /// The outcome of a call whose reply carries "success" and, on failure, "message". Json is the
    /// whole parsed reply, kept on failure too.
    /// </summary>
    public class WebResponse
    {
        public enum WebResponseFailureReason
        {
            Default,
            Forgot
        }

        public bool Success { get; private set; }
        public JsonValue Json { get; private set; }
        public WebResponseFailureReason FailureReason { get; private set; }
        public string FailureDescription { get; private set; }

        /// <summary>
        /// A failed reply must carry "message"; an optional "forgot": true asks the user to reset
        /// the password.
        /// </summary>
        public static WebResponse FromRequest(WebRequest request, string body)
        {
            var response = new WebResponse { Json = JsonValue.Parse(body) };
            response.Success = (bool)response.Json["success"];

            if (!response.Success)
            {
                response.FailureDescription = (string)response.Json["message"];
                if (response.Json.ContainsKey("forgot") && (bool)response.Json["forgot"])
                {
                    response.FailureReason = WebResponseFailureReason.Forgot;
                }
            }

            return response;
        }

        /// <summary>
        /// The payment service reports a failure with "error" and "error_description".
        /// </summary>
        public static WebResponse FromWePayRequest(WebRequest request, string body)
        {
            var response = new WebResponse { Json = JsonValue.Parse(body) };
            response.Success = !response.Json.ContainsKey("error");

            if (!response.Success)
            {
                response.FailureDescription = (string)response.Json["error_description"];
            }

            return response;
        }

        public static WebResponse FromException(Exception e)
        {
            return new WebResponse
            {
                Success = false,
                FailureReason = WebResponseFailureReason.Default,
                FailureDescription = e.Message
            };
        }
    }
}
