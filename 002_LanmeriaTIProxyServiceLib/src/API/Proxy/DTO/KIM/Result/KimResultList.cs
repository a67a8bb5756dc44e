/*
 * Wraps a collection of DTOBase-derived objects with a KIM status. The collection is kept by
 * reference and is null by default.
 */
using System.Collections.Generic;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class KimResultList<T> : KimResultBase where T : DTOBase
    {
        public KimResultList()
        {
        }
        public KimResultList(ICollection<T> dto)
        {
            DtoObject = dto;
        }
        public ICollection<T> DtoObject { get; set; }
    }
}
