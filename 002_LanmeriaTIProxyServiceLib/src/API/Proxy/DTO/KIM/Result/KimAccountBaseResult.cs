/*
 * Returns base account views with a KimResultBase status. The list starts empty rather than null,
 * though the setter can replace it with null.
 */
using System.Collections.Generic;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
        public class KimAccountBaseResult : KimResultBase
    {
        public KimAccountBaseResult()
        {
            this.kimAccounts = new List<DTO_KimAccountBase>();
        }

            private List<DTO_KimAccountBase> kimAccounts;

            public List<DTO_KimAccountBase> KimAccounts
            {
                get { return kimAccounts; }
                set { kimAccounts = value; }
            }
        }
    
}
