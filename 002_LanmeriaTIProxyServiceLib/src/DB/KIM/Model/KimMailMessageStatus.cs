namespace Lanmeria.TIProxyService.Lib.DB.KIM.Model
{
	/// <summary>
	/// Folder of a mail; a draft saved by the client is a DRAFT, a mail marked ready to send is
	/// PENDING (outbox).
	/// </summary>
	public enum KimMailMessageStatus
	{
		INBOX = 0,
		DRAFT = 1,
		draft = DRAFT,
		SENT = 2,
		PENDING = 3,
		readyToSend = PENDING,
		DELETED = 4,
		EAUINBOX = 5,
		EAUDRAFT = 6,
		EAUSENT = 7,
		EAUPENDING = 8,
		EAUDELETED = 9,
		EAUPROCESSED = 10,
	}

	public enum KimMailMessageDirection
	{
		incoming = 0,
		outgoing = 1,
	}
}
