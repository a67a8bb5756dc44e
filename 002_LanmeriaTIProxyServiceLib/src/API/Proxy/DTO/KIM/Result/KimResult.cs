/*
 * Wraps one DTOBase-derived object with a KIM status; the parameterless constructor leaves it
 * null.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class KimResult<T> : KimResultBase where T : DTOBase
    {
        public KimResult()
        {
        }
        public KimResult(T dto)
        {
            DtoObject = dto;
        }
        public T DtoObject { get; set; }
    }
}
