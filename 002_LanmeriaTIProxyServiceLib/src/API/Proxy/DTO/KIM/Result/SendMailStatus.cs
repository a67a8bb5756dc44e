/*
 * Outcome of sending or receiving a mail: 0 failure, 1 success.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public enum SendMailStatus
    {
        Failed = 0,
        Sended = 1,
    }

    public enum ReceiveMailStatus
    {
        Failed = 0,
        Received = 1,
    }
}
