/*
 * LiteDB model of a KIM mail account, built empty or from the API's account DTO. The parameterless
 * constructor makes WorkplaceId a non-null list. The DTO constructor chains to it before
 * appending, then copies connection, user, workplace and signature data across.
 */
using System.Collections.Generic;
using LiteDB;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;

namespace Lanmeria.TIProxyService.Lib.DB.KIM.Model
{
	public class KimMailAccount
	{
		public KimMailAccount()
		{
			WorkplaceId = new List<string>();
		}

		public KimMailAccount(DTO_KimAccount mailAccount)
			: this()
		{
			// An empty AccountId leaves Id null instead of passing an empty string to the ObjectId
			// constructor.
			if (!string.IsNullOrEmpty(mailAccount.AccountId))
			{
				Id = new ObjectId(mailAccount.AccountId);
			}
			KimAddress = mailAccount.KimAddress;
			UserName = mailAccount.UserName;
			KimProvider = mailAccount.KimProvider;
			KimProviderPop3 = mailAccount.KimProviderPop3;
			UserId = mailAccount.UserId;

			// The elements are copied into this instance's own list, so later changes to the DTO's
			// list do not show here.
			if (mailAccount.WorkplaceId != null)
			{
				WorkplaceId.AddRange(mailAccount.WorkplaceId);
			}

			CM_SmtpServer = mailAccount.CM_SmtpServer;
			CM_SmtpPort = mailAccount.CM_SmtpPort;
			CM_Pop3Server = mailAccount.CM_Pop3Server;
			CM_Pop3Port = mailAccount.CM_Pop3Port;
			ClientSystemId = mailAccount.ClientSystemId;
			UseForEAU = mailAccount.UseForEAU;
			MailSignature = mailAccount.MailSignature;
		}

		public ObjectId Id { get; set; }
		public string UserName { get; set; }
		public string KimProvider { get; set; }
		public string KimProviderPop3 { get; set; }
		public string KimAddress { get; set; }
		public string Password { get; set; }
		public string UserId { get; set; }

		public List<string> WorkplaceId { get; set; }

		public string CM_SmtpServer { get; set; }
		public int CM_SmtpPort { get; set; }
		public string CM_Pop3Server { get; set; }
		public int CM_Pop3Port { get; set; }
		public string ClientSystemId { get; set; }
		public bool UseForEAU { get; set; }
		public string MailSignature { get; set; }
	}
}
