using System;

namespace Lanmeria.TIProxyServiceClient
{
    /// <summary>
    /// A status or debug text of the client, with the reason it was sent.
    /// </summary>
    public class StatusMessageEventArgs : EventArgs
    {
        public string message;
        public StatusMessageReason Reason;
        public StatusMessageType Type;
    }
}
