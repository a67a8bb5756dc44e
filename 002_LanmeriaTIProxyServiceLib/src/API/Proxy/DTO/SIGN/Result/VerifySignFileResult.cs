/*
 * Verification result that adds the verification parameters to the members inherited from
 * ResultBase.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Result
{
    public class VerifySignFileResult : ResultBase
    {
		public VerifySignFileParams VerifySignFileParams { get; set; }
    }
}
