/*
 * Turns a stored KimMailMessage into a transfer object. The base type copies the ids as strings,
 * the sender, the recipient lists, subject, body, date, status and direction, and the derived type
 * adds attachment metadata without content. Every address is rebuilt through the DTO_KimAddress
 * Address setter, so each one gets its User and Host parsed.
 */
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM
{
    public class DTO_KimMailMessageBase:DTOBase
    {
        public DTO_KimMailMessageBase()
        {
        }

        public DTO_KimMailMessageBase(KimMailMessage kimMailMessage):this()
        {
            MailId = kimMailMessage.Id?.ToString();
            // Both null-conditional steps turn a missing account or account id into a null
            // AccountId.
            AccountId = kimMailMessage.KimMailAccount?.Id?.ToString();
            // From, To, Cc and Bcc are read without null checks, so the source message must have a
            // sender and all three lists, even if they are empty.
            SenderAddress = new KIM.DTO_KimAddress() { Address = kimMailMessage.From.Address, DisplayName = kimMailMessage.From.DisplayName};
            RecipientAddress= kimMailMessage.To.Select(x => new KIM.DTO_KimAddress() { Address = x.Address, DisplayName = x.DisplayName }).ToList();
            CCAddress = kimMailMessage.Cc.Select(x => new KIM.DTO_KimAddress() { Address = x.Address, DisplayName = x.DisplayName }).ToList();
            BCCAddress = kimMailMessage.Bcc.Select(x => new KIM.DTO_KimAddress() { Address = x.Address, DisplayName = x.DisplayName }).ToList();
            Subject = kimMailMessage.Subject;
            Body = kimMailMessage.Body;
            Date = kimMailMessage.Date;
            Status = kimMailMessage.Status;
            Direction = kimMailMessage.Direction;
        }

        public string MailId { get; set; }
        public string AccountId { get; set; }

        public DTO_KimAddress SenderAddress { get; set; }

        public List<DTO_KimAddress> RecipientAddress { get; set; }
        public List<DTO_KimAddress> CCAddress { get; set; }
        public List<DTO_KimAddress> BCCAddress { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime Date { get; set; }
        public KimMailMessageStatus Status { get; set; }
        public KimMailMessageDirection Direction { get; set; }
    }

    public class DTO_KimMailMessage : DTO_KimMailMessageBase
    {
        public DTO_KimMailMessage()
        { }
        public DTO_KimMailMessage(KimMailMessage kimMailMessage) : base(kimMailMessage)
        {
            // Uses DTO_KimMailAttachment rather than the Data subclass, so attachment bytes are
            // not included.
            Attachments = kimMailMessage.Attachments.Select(x => new KIM.DTO_KimMailAttachment(x)).ToList();
        }

        public List<DTO_KimMailAttachment> Attachments { get; set; }
    }
}
