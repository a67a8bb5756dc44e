/*
 * Returns full KIM account views with a status, and the constructor creates an empty list.
 */
using System.Collections.Generic;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class KimAccountResult : KimResultBase
    {
        public KimAccountResult()
        {
            KimAccounts = new List<DTO_KimAccount>();
        }
        public List<DTO_KimAccount> KimAccounts { get; set; }
    }
}
