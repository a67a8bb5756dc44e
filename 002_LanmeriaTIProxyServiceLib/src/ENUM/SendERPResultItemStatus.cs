namespace Lanmeria.TIProxyService.Lib.ENUM
{
	/// <summary>
	/// State of one prescription in a send result.
	/// </summary>
	public enum SendERPResultItemStatus
	{
		Unknown = 0,
	}
}
