/*
 * Adds one DTO_KimAddress to the status, code and exception text from KimResultBase.
 */
using Lanmeria.TIProxyService.Lib.ENUM;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class CheckKimAdressResult: KimResultBase
    {
        
        public DTO_KimAddress Address { get; set; }
       
    }
}
