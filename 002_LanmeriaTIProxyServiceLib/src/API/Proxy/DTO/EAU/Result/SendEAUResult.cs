/*
 * Carries signed data bytes and their file name alongside the ResultBase outcome fields.
 */
using Lanmeria.TIProxyService.Lib.ENUM;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.EAU.Result
{
    public class SendEAUResult : ResultBase
    {
        public byte[] SignedData { get; set; }
        public string SignedDataFileName { get; set; }

    }
}
