using System;
using System.ServiceModel;

using Lanmeria.TIProxyServiceClient.TIProxyService;

namespace Lanmeria.TIProxyServiceClient
{
    /// <summary>
    /// Receives the service's callbacks and raises them as ProxyClientCallback. Callbacks run on a
    /// WCF thread, not on the thread that opened the channel.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public class ProxyClientTransferCallbackImpl : ProxyClientTransferCallback
    {
        public event EventHandler<ProxyMessageEventArgs> ProxyClientCallback;

        public void ProxyMessage(int messageType, int reason, string message)
        {
            ProxyClientCallback?.Invoke(this, new ProxyMessageEventArgs()
            {
                Type = (ProxyMessageEventType)messageType,
                Reason = reason,
                Message = message
            });
        }
    }
}
