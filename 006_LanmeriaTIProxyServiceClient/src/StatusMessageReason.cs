namespace Lanmeria.TIProxyServiceClient
{
    /// <summary>
    /// The service sends its reason as an int, which is cast to this enum, so every member has an
    /// explicit value. The keep-alive ping reports under smrConnectorInitFinished and a lost service
    /// under smrServiceNotConnected; they are the same reasons as smrClientConnectOK and
    /// smrClientConnectFAIL.
    /// </summary>
    public enum StatusMessageReason
    {
        smrNone = 0,
        smrClientConnectOK = 1,
        smrClientConnectFAIL = 2,
        smrClientRegister = 3,
        smrConnectorInit = 4,
        smrProxyReconnect = 5,
        smrConnectorInitFinished = smrClientConnectOK,
        smrServiceNotConnected = smrClientConnectFAIL,
    }
}
