/*
 * Separates normal status messages from debug ones; smtNormal, as the first member, is the default
 * value 0.
 */
namespace Lanmeria.TIProxyServiceClient
{
    public enum StatusMessageType
    {
        smtNormal,
        smtDebug
    }
}
