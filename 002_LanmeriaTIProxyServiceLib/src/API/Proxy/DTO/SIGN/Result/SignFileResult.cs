/*
 * Signing result that adds the signing parameters to the members inherited from ResultBase.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result
{
    public class SignFileResult : ResultBase
    {
        public SignFileParams SignFileParams { get; set; }
    }
}
