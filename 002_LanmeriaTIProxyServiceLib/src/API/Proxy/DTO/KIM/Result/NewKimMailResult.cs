/*
 * Holds one mail message without attachments, preset to an empty message rather than null.
 */
namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM.Result
{
    public class NewKimMailResult : KimResultBase
    {
        public NewKimMailResult()
        {
            MailMessage = new DTO_KimMailMessageBase();
        }
        public DTO_KimMailMessageBase MailMessage { get; set; }
    }
}
