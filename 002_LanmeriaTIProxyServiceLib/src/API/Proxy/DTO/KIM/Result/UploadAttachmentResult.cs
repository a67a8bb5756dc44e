/*
 * Holds one attachment's metadata, preset to an empty attachment so it starts out non-null.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class UploadAttachmentResult : KimResultBase
    {        
        public UploadAttachmentResult()
        {
            MailAttachment = new DTO_KimMailAttachment();
        }
        public DTO_KimMailAttachment MailAttachment { get; set; }
    }
}
