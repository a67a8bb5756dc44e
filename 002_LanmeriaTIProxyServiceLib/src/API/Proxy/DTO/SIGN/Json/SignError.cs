/*
 * Error reply from signing: a success flag, a numeric status code and the exception text.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json
{
    public class SignError
    {
        public bool Ok { get; set; }
        public int StatusCode { get; set; }
        public string ExceptionText { get; set; }
    }
}
