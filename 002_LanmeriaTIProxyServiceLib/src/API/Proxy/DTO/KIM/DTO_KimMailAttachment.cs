/*
 * Exposes attachment metadata built from a stored KimMailAttachment, with ids turned into strings
 * (null when absent). The Data subclass also carries the content as Base64.
 */
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using System;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM
{
    public class DTO_KimMailAttachment
    {
        public DTO_KimMailAttachment()
        {
        }
        public DTO_KimMailAttachment(KimMailAttachment kimMailAttachment):this()
        {
            AttachmentID = kimMailAttachment.Id?.ToString();
            Filename = kimMailAttachment.FileName;
            MailID = kimMailAttachment.MailId?.ToString();
            // The length of loaded Data takes precedence over the stored Size, which is used only
            // when Data is null.
            Size = kimMailAttachment.Data != null ? kimMailAttachment.Data.Length : kimMailAttachment.Size;
        }
        public string AttachmentID { get; set; }
        public string MailID { get; set; }
        public string Filename { get; set; }
        public int Size { get; set; }
    }

    public class DTO_KimMailAttachmentData : DTO_KimMailAttachment
    {
        public DTO_KimMailAttachmentData()
        { }
        public DTO_KimMailAttachmentData(KimMailAttachment kimMailAttachment):base(kimMailAttachment)
        {
                // Null data gives null here, not an empty string.
                DataBase64 = kimMailAttachment.Data != null ? Convert.ToBase64String(kimMailAttachment.Data) : null;
        }
        public string DataBase64 { get; set; }
    }
}
