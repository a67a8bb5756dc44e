/*
 * Adds one attachment, including its Base64 content, to the KimResultBase status fields.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class DownloadAttachmentResult : KimResultBase
    {
        public DTO_KimMailAttachmentData Attachment { get; set; }
    }
}
