/*
 * Adds a list of mail messages, null until assigned, to KimResultBase.
 */
using System.Collections.Generic;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class GetMailResult : KimResultBase
    { 
        public List<DTO_KimMailMessage> MailMessage { get; set; }
    }
}
