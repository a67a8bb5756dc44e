namespace Lanmeria.TIProxyService.Lib.ENUM
{
	/// <summary>
	/// Enums of the transfer objects; the card and PIN states are in <see cref="TIEnums"/>.
	/// </summary>
	public class DTOEnum
	{
	}
}
