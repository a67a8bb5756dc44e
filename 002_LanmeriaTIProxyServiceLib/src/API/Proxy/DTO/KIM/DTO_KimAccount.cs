/*
 * Maps a stored KimMailAccount into a transfer object that adds user, server, port and workplace
 * details to the base account fields. Each property here raises a change notification through
 * InvokePropertyChanged when it is set. Construction runs in a fixed order: the base constructor
 * calls the overridden InitBase, which creates the WorkplaceId list, and then copies the id,
 * address, EAU flag and signature. Only after that does this constructor's body copy the remaining
 * fields. A failure inside that body is logged but not rethrown, so the caller gets a partly
 * filled object.
 */
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Lanmeria.TIProxyService.Lib.DB.AdressBook.Model;
using Lanmeria.TIProxyService.Lib.Utils.KIM;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using Lanmeria.TIProxyService.Lib.DB;
using Lanmeria.TIProxyService.Lib.ENUM;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM
{
    public class DTO_KimAccount : DTO_KimAccountBase
    {
        
        /// <summary>
        /// Runs from the base constructor before any field is copied. Without it WorkplaceId would
        /// be null and the AddRange call below would fail.
        /// </summary>
        protected override void InitBase()
        {
            WorkplaceId = new List<string>();
        }

        public DTO_KimAccount()
        { }

        /// <summary>
        /// A null mailAccount already fails in the base constructor, outside this try, so that
        /// exception reaches the caller.
        /// </summary>
        public DTO_KimAccount(KimMailAccount mailAccount ) : base(mailAccount)
        {
            try
            {
                UserName = mailAccount.UserName;
                KimProvider = mailAccount.KimProvider;
                KimProviderPop3 = mailAccount.KimProviderPop3;
                UserId = mailAccount.UserId;
                ClientSystemId = mailAccount.ClientSystemId;
                // Appends to the list that InitBase created. If the source list is null, AddRange
                // throws, and the fields after this line keep their defaults (null servers, port
                // 0), while UseForEAU and MailSignature keep the values the base constructor
                // copied.
                WorkplaceId.AddRange(mailAccount.WorkplaceId);
                CM_SmtpServer = mailAccount.CM_SmtpServer;
                CM_SmtpPort = mailAccount.CM_SmtpPort;
                CM_Pop3Server = mailAccount.CM_Pop3Server;
                CM_Pop3Port = mailAccount.CM_Pop3Port;
                // The base constructor already assigned these two through the overrides below, so
                // assigning them again raises their notifications a second time.
                UseForEAU = mailAccount.UseForEAU;
                MailSignature = mailAccount.MailSignature;

            }
            catch (Exception ex)
            {

                Log.Error(ex, "DTO_KimAccount(DB.KIM.Model.KimMailAccount mailAccount) : base(mailAccount)");
            }
        }

        /// <summary>
        /// Each property below writes its backing field and then passes its own name as a literal
        /// to InvokePropertyChanged, so a rename must also update that string.
        /// </summary>
        private string userName;

        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                base.InvokePropertyChanged("UserName");
            }
        }


        private string kimProvider;

        public string KimProvider
        {
            get { return kimProvider; }
            set
            {
                kimProvider = value;
                base.InvokePropertyChanged("KimProvider");
            }
        }
         
        private string kimProviderPop3;

        public string KimProviderPop3
        {
            get { return kimProviderPop3; }
            set
            {
                kimProviderPop3 = value;
                base.InvokePropertyChanged("KimProviderPop3");
            }
        }

        private string userId;

        public string UserId
        {
            get { return userId; }
            set
            {
                userId = value;
                base.InvokePropertyChanged("UserId");
            }
        }

        private List<string> workplaceId;

        /// <summary>
        /// The setter replaces the whole list and accepts null. Items added to the list directly
        /// raise no notification, because only the setter calls InvokePropertyChanged.
        /// </summary>
        public List<string> WorkplaceId
        {
            get { return workplaceId; }
            set
            {
                workplaceId = value;
                base.InvokePropertyChanged("WorkplaceId");
            }
        }

        private string cM_SmtpServer;

        public string CM_SmtpServer
        {
            get { return cM_SmtpServer; }
            set
            {
                cM_SmtpServer = value;
                base.InvokePropertyChanged("CM_SmtpServer");
            }
        }

        private int cM_SmtpPort;

        public int CM_SmtpPort
        {
            get { return cM_SmtpPort; }
            set
            {
                cM_SmtpPort = value;
                base.InvokePropertyChanged("CM_SmtpPort");
            }
        }

        private string cM_Pop3Server;

        public string CM_Pop3Server
        {
            get { return cM_Pop3Server; }
            set
            {
                cM_Pop3Server = value;
                base.InvokePropertyChanged("CM_Pop3Server");
            }
        }

        private int cM_Pop3Port;

        public int CM_Pop3Port
        {
            get { return cM_Pop3Port; }
            set
            {
                cM_Pop3Port = value;
                base.InvokePropertyChanged("CM_Pop3Port");
            }
        }
        private string clientsystemId;
        public string ClientSystemId
        {
            get { return clientsystemId; }
            set
            {
                clientsystemId = value;
                base.InvokePropertyChanged("ClientSystemId");
            }
        }

        private bool useforeau;
        /// <summary>
        /// Because this overrides the base's virtual property, the base constructor's assignment
        /// already lands in this field and raises a notification.
        /// </summary>
        public override bool UseForEAU
        {
            get { return useforeau; }
            set
            {
                useforeau = value;
                base.InvokePropertyChanged("UseForEAU");
            }
        }
        private string mailSignature;
        public override string MailSignature
        {
            get { return mailSignature; }
            set
            {
                mailSignature = value;
                base.InvokePropertyChanged("MailSignature");
            }
        }
    }
    
}
