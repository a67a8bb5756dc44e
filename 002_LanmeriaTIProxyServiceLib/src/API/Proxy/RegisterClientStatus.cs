namespace Lanmeria.TIProxyService.Lib.API.Proxy
{
	/// <summary>
	/// Status der Registrierung einer Clientmachine (als Zahl übertragen)
	/// </summary>
	public enum RegisterClientStatus
	{
		Unknown = 0,
		OK = 1,
		ClientRegistered = 2,
		InvalidWorkPlaceID = 3,
		ConnectorNotAvailible = 4,
	}
}
