/*
 * Empty options type for signature verification that carries no settings.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json
{
	public class VerifySignOptions
    {
    }
}
