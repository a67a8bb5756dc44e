/*
 * Tags a proxy message event with its source, connector or proxy, as fixed integer values.
 */
namespace Lanmeria.TIProxyServiceClient
{
    public enum ProxyMessageEventType
    {
        FromConnector = 0,
        FromProxy = 1,
    }
}
