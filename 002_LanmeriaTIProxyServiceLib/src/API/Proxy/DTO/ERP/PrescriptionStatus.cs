/*
 * Prescription state; its only member, Live, has the value 0.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP
{
    public enum PrescriptionStatus
    {
        Live = 0,
    }
}
