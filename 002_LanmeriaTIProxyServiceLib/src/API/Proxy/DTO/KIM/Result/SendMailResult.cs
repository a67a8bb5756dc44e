/*
 * Reports per-key send and receive statuses for an account as two KimResultBase results, plus a
 * combined result whose constructor creates both parts empty. SendMailStatusResult pairs a status
 * with a reason and converts implicitly to its status, which drops the reason.
 */
using System.Collections.Generic;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public struct SendMailStatusResult
    {
        public SendMailStatus Status;
        public string Reason;
        public static implicit operator SendMailStatus(SendMailStatusResult result) => result.Status;
    }

    public class SendMailsForAccountResult : KimResultBase
    {
        public SendMailsForAccountResult()
        {
            SendResults = new Dictionary<string, SendMailStatus>();
        }
        /// <summary>
        /// The default Dictionary uses ordinal key comparison, so Add with an existing key throws,
        /// while assigning through the indexer overwrites the earlier status.
        /// </summary>
        public IDictionary<string, SendMailStatus> SendResults { get; set; }
    }

    public class ReceiveMailsForAccountResult : KimResultBase
    {
        public ReceiveMailsForAccountResult()
        {
            ReceiveResults = new Dictionary<string, ReceiveMailStatus>();
        }
        public IDictionary<string, ReceiveMailStatus> ReceiveResults { get; set; }
    }
    public class SendReceiveMailsForAccountResult : KimResultBase
    {
        public SendReceiveMailsForAccountResult()
        {
            SendResult = new SendMailsForAccountResult();
            ReceiveResult = new ReceiveMailsForAccountResult();
        }
        public SendMailsForAccountResult SendResult { get; set; }
        public ReceiveMailsForAccountResult ReceiveResult { get; set; }
    }
}
