/*
 * Stored KIM mail model that converts between System.Net.Mail messages, MimeKit messages and the
 * API's mail DTOs. Every constructor chains to the parameterless one. That constructor supplies
 * empty address and attachment lists, an empty account, the current local time and a generated
 * Message-ID. Each source-specific constructor then overwrites what its source provides. Headers
 * supply the date, Message-ID and X-KIM-Dienstkennung, and attachment content is copied into byte
 * arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LiteDB;
using MimeKit.Utils;
using Lanmeria.Libs.Utils.Extensions;
using MimeKit;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;
using Serilog;

namespace Lanmeria.TIProxyService.Lib.DB.KIM.Model
{
	public class KimMailMessage
	{
		// Statischer Logger für diese Klasse
		private static readonly ILogger cLog = Serilog.Log.ForContext("Category", "KimMailMessage");

		public KimMailMessage()
		{
			Date = DateTime.Now;
			From = new KimMailAddress();
			To = new List<KimMailAddress>();
			Cc = new List<KimMailAddress>();
			Bcc = new List<KimMailAddress>();
			Attachments = new List<KimMailAttachment>();
			KimMailAccount = new KimMailAccount();
			// This generated ID is the fallback; the constructors below replace it only with a
			// non-empty header value other than the literal text null.
			ServerMessageId = MimeUtils.GenerateMessageId();
		}

		public KimMailMessage(System.Net.Mail.MailMessage mailMessage) : this()
		{
			cLog.Debug("KimMailMessage(MailMessage mailMessage)");


			// From is the default instance from this() and is filled in place rather than
			// replaced.
			From.Address = mailMessage.From.Address;
			From.DisplayName = mailMessage.From.DisplayName;
			To = mailMessage.To.Select(x => new KimMailAddress { Address = x.Address, DisplayName = x.DisplayName }).ToList();
			Cc = mailMessage.CC.Select(x => new KimMailAddress { Address = x.Address, DisplayName = x.DisplayName }).ToList();
			Bcc = mailMessage.Bcc.Select(x => new KimMailAddress { Address = x.Address, DisplayName = x.DisplayName }).ToList();
			Subject = mailMessage.Subject;
			Body = mailMessage.Body;

			{
				string val = mailMessage.Headers["Date"];
				if (!string.IsNullOrEmpty(val))
				{
					// A missing or unparsable Date header keeps the construction time; TryParse
					// uses the current culture.
					if (DateTime.TryParse(val, out var result))
					{
						Date = result;
					}
				}
			}

			{
				string val = mailMessage.Headers["Message-ID"];
				if (!string.IsNullOrEmpty(val))
				{
					// A Message-ID of the text null, in any letter case, is ignored so the
					// generated ID stays.
					if (!string.Equals("null", val, StringComparison.OrdinalIgnoreCase))
					{
						ServerMessageId = val;
					}
				}
			}

			if (string.IsNullOrEmpty(ServerMessageId))
			{
				string str = string.Format("{0}{1}{2}{3}", From, To[0], Subject, Date);
				ServerMessageId = str.CreateSHA1() + "@TIProxyService.intern";
			}

			{
				string val = mailMessage.Headers["X-KIM-Dienstkennung"];
				if (!string.IsNullOrEmpty(val))
				{
					KimDienstkennung = val;
				}
			}

			// Each attachment stream is copied from its current position into a byte array, and
			// assigning Data also sets Size.
			foreach (System.Net.Mail.Attachment att in mailMessage.Attachments)
			{
				KimMailAttachment savedAtt = new KimMailAttachment();
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					att.ContentStream.CopyTo(ms);
					savedAtt.Data = ms.ToArray();
				}
				savedAtt.FileName = att.Name;

				Attachments.Add(savedAtt);
			}
		}

		/// <summary>
		/// Any exception during conversion is logged and rethrown, so callers still see the
		/// original failure.
		/// </summary>
		public KimMailMessage(MimeMessage mailMessage) : this()
		{
			try
			{
				cLog.Debug("KimMailMessage(MimeKit.MimeMessage mailMessage)");
				// A message without a From address gets a placeholder sender, so From is never
				// left as the empty default.
				From = (KimMailAddress)(mailMessage.From.FirstOrDefault() ?? new MailboxAddress("unknownsender", "unknownsender@unknownserver.domain"));
				foreach (InternetAddress ia in mailMessage.To)
				{
					// Each cast formats the MimeKit address as text and parses it with
					// MailAddress.
					To.Add((KimMailAddress)ia);
				}
				foreach (InternetAddress ia in mailMessage.Cc)
				{
					Cc.Add((KimMailAddress)ia);
				}
				foreach (InternetAddress ia in mailMessage.Bcc)
				{
					Bcc.Add((KimMailAddress)ia);
				}

				// A failure reading Subject is swallowed and leaves Subject null.
				try
				{
					Subject = mailMessage.Subject;
				}
				catch (Exception)
				{
				}
				// Only the plain-text body is taken; a message with just an HTML part gives a null
				// Body.
				Body = mailMessage.TextBody;
				// DateTimeOffset.DateTime keeps the clock time at the header's offset, drops the
				// offset and has Kind Unspecified.
				Date = mailMessage.Date.DateTime;

				string mid = null;
				try
				{
					// If reading MessageId fails, mid stays null and the generated ID is kept.
					mid = mailMessage.MessageId;
				}
				catch (Exception)
				{
					cLog.Debug("MessageId is Empty");
				}

				if (!string.IsNullOrEmpty(mid))
				{
					if (!string.Equals("null", mid, StringComparison.OrdinalIgnoreCase))
					{
						ServerMessageId = mid;
					}
				}

				if (string.IsNullOrEmpty(ServerMessageId))
				{
					string ca = string.Join(",", To.Select(x => x.Address));
					string str = string.Format("{0}{1}{2}{3}", From.Address, ca, Subject, Date);
					ServerMessageId = str.CreateSHA1() + "@TIProxyService.intern";
				}

				if (mailMessage.Headers.Contains("X-KIM-Dienstkennung"))
				{
					KimDienstkennung = mailMessage.Headers["X-KIM-Dienstkennung"];
				}

				foreach (MimeEntity att in mailMessage.Attachments)
				{
					if (att.IsAttachment)
					{
						KimMailAttachment savedAtt = new KimMailAttachment();
						using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
						{
							// A forwarded mail (MessagePart) is stored as the whole message; for a
							// MimePart DecodeTo undoes the transfer encoding, so the stored bytes
							// are the raw file content.
							if (att is MessagePart msgPart)
								msgPart.Message.WriteTo(ms);
							else
								((MimePart)att).Content.DecodeTo(ms);
							savedAtt.Data = ms.ToArray();
						}
						// Uses the Content-Disposition file name first and falls back to the
						// Content-Type name parameter.
						savedAtt.FileName = att.ContentDisposition?.FileName ?? att.ContentType.Name;
						Attachments.Add(savedAtt);
					}
				}
			}
			catch (Exception ex)
			{
				Serilog.Log.Error(ex, "KimMailMessage(MimeKit.MimeMessage mailMessage)");
				throw;
			}
		}

		/// <summary>
		/// Id is set only for a non-empty MailId. Addresses go through explicit casts. Status,
		/// Direction, ServerMessageId and attachments are not taken from the DTO here.
		/// </summary>
		public KimMailMessage(DTO_KimMailMessageBase mailMessage) : this()
		{
			cLog.Debug("KimMailMessage(DTO_KimMailMessageBase mailMessage)");
			if (!string.IsNullOrEmpty(mailMessage.MailId))
			{
				Id = new ObjectId(mailMessage.MailId);
			}
			From = (KimMailAddress)mailMessage.SenderAddress;
			To = mailMessage.RecipientAddress.Select(x => (KimMailAddress)x).ToList();
			Cc = mailMessage.CCAddress.Select(x => (KimMailAddress)x).ToList();
			Bcc = mailMessage.BCCAddress.Select(x => (KimMailAddress)x).ToList();
			Subject = mailMessage.Subject;
			Body = mailMessage.Body;
			Date = mailMessage.Date;
		}


		/// <summary>
		/// Attachments come without content, because each KimMailAttachment built from a DTO has
		/// null Data and zero Size.
		/// </summary>
		public KimMailMessage(DTO_KimMailMessage mailMessage) : this((DTO_KimMailMessageBase)mailMessage)
		{
			foreach (var att in mailMessage.Attachments)
			{
				Attachments.Add(new KimMailAttachment(att));
			}
		}


		public ObjectId Id { get; set; }
		public KimMailAddress From { get; set; }
		public List<KimMailAddress> To { get; set; }
		public List<KimMailAddress> Cc { get; set; }
		public List<KimMailAddress> Bcc { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
		public DateTime Date { get; set; }
		public KimMailMessageStatus Status { get; set; }
		public KimMailMessageDirection Direction { get; set; }
		public string ServerMessageId { get; set; }
		public string WorkplaceID { get; set; }
		public string UserID { get; set; }

		public KimMailAccount KimMailAccount { get; set; }

		public List<KimMailAttachment> Attachments { get; set; }

		public bool DeliveryNotification { get; set; } = false;

		public string KimDienstkennung { get; set; }

		/// <summary>
		/// Only From, the recipients, the subject, the body and the attachments are carried over;
		/// no date, Message-ID or KIM header is set on the MailMessage.
		/// </summary>
		public static explicit operator System.Net.Mail.MailMessage(KimMailMessage mailMessage)
		{

			System.Net.Mail.MailMessage collection = new System.Net.Mail.MailMessage();
			collection.From = (System.Net.Mail.MailAddress)mailMessage.From;
			foreach (KimMailAddress add in mailMessage.To)
			{
				collection.To.Add((System.Net.Mail.MailAddress)add);
			}
			foreach (KimMailAddress add in mailMessage.Cc)
			{
				collection.CC.Add((System.Net.Mail.MailAddress)add);
			}
			foreach (KimMailAddress add in mailMessage.Bcc)
			{
				collection.Bcc.Add((System.Net.Mail.MailAddress)add);
			}

			collection.Subject = mailMessage.Subject;
			// Subject and body are encoded as ISO-8859-1, so characters outside that set cannot be
			// represented.
			collection.SubjectEncoding = Encoding.GetEncoding("ISO-8859-1");
			collection.Body = mailMessage.Body;
			collection.BodyEncoding = Encoding.GetEncoding("ISO-8859-1");

			foreach (KimMailAttachment att in mailMessage.Attachments)
			{
				// The stream wraps the attachment's array without copying it, so Data must stay
				// unchanged while the MailMessage is in use.
				System.Net.Mail.Attachment attachment = new System.Net.Mail.Attachment(new MemoryStream(att.Data, 0, att.Data.Length), att.FileName);
				collection.Attachments.Add(attachment);
			}

			return collection;
		}

		/// <summary>
		/// Same as the MimeMessage constructor, including its log-and-rethrow on failure.
		/// </summary>
		public static explicit operator KimMailMessage(MimeKit.MimeMessage mimeMessage)
		{
			return new KimMailMessage(mimeMessage);
		}

	}
}
