namespace Lanmeria.TIProxyService.Lib.API.Proxy
{
	/// <summary>
	/// Response Objektklasse zur Registrierung einer Clientmachine bei der Registration Authority
	/// </summary>
	public class RegisterClientResponse
	{
		/// <summary>
		/// CliendID zu der registrierten Machine falls die Registrierung erfolgreich ist (sonst null)
		/// </summary>
		public string ClientId;
		/// <summary>
		/// Status der Registrierung<see cref=" RegisterClientStatus"/>
		/// </summary>
		public RegisterClientStatus Status;
	}

}
