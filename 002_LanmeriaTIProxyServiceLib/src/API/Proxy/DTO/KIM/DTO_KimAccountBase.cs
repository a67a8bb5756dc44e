/*
 * Holds the account fields shared by KIM account views and copies them from a KimMailAccount. Both
 * constructors first call the virtual InitBase, so subclasses can prepare state before any
 * assignment.
 */
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Serilog;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM
{
    public class DTO_KimAccountBase :DTOBase
    {


        public DTO_KimAccountBase()
        {
            InitBase();
        }

        public DTO_KimAccountBase(KimMailAccount mailAccount):this()
        {
            AccountId = mailAccount.Id?.ToString();
            KimAddress = mailAccount.KimAddress;
            UseForEAU = mailAccount.UseForEAU;
            MailSignature = mailAccount.MailSignature;
        }

        public string AccountId { get; set; }
        public string KimAddress { get; set; }
        public virtual bool UseForEAU { get; set; }
        public virtual string MailSignature { get; set; }

        /// <summary>
        /// The cast always builds a plain DTO_KimAccountBase, so server and workplace details are
        /// not copied.
        /// </summary>
        public static explicit operator DTO_KimAccountBase(KimMailAccount v)
        {
            return new DTO_KimAccountBase(v);
        }
    }
    
}
