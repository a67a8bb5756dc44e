/*
 * Holds one DTO_LDAPSearch in SuchParameter, which is null by default, and a results list that
 * starts empty.
 */
using System.Collections.Generic;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class LDAPSearchResults : KimResultBase
    {
        public LDAPSearchResults()
        {
            SearchResults = new List<DTO_LDAPSearch>();
        }
        public DTO_LDAPSearch SuchParameter { get; set; }
        public List<DTO_LDAPSearch> SearchResults { get; set; }


    }
}
