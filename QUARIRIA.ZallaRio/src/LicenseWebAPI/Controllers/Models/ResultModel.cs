/*
 * Result types that share the IResult error fields: a nonce response that carries a client id and
 * secret, and a helper that passes error state from one result to another.
 */
namespace LicenseWebAPI.Controllers.Models
{
    class GetNonceResult : IResult
    {

        public GetNonceResult()
        {
            Error = (int)ErrorCode.Success;
            ErrorMessage = "OK";
        }

        public int Error { get; set; }
        public string ErrorMessage { get; set; }

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }

    }

    internal static class ResultUtil
    {

        /// <summary>
        /// Common result 속성을 복사한다.
        /// </summary>
        public static void Copy(this IResult source, IResult dest)
        {
            // Called as an extension, source.Copy(dest). Only Error and ErrorMessage are copied,
            // so dest keeps its own payload and a failure from one call can be reported in a
            // result of another type.
            dest.Error = source.Error;
            dest.ErrorMessage = source.ErrorMessage;
        }
    }

}
