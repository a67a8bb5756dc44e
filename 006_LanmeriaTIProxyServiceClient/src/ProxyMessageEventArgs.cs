using System;

namespace Lanmeria.TIProxyServiceClient
{
    /// <summary>
    /// One callback message of the service: connector messages carry Event XML, proxy messages a
    /// status text with the reason as the service's number.
    /// </summary>
    public class ProxyMessageEventArgs : EventArgs
    {
        public ProxyMessageEventType Type;
        public string Message;
        public int Reason;
    }
}
