/*
 * Represents a mail address as its full text plus its display name, user part and host part.
 * Setting Address parses the text with MailAddress to fill User and Host. A null or empty address
 * clears both to empty strings, and text that fails to parse leaves their earlier values in place.
 */
using Lanmeria.TIProxyService.Lib.DB.KIM.Model;
using Serilog;
using System;
using System.Net.Mail;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM
{
    public class DTO_KimAddress
    {

        private string address;
        
       
        

        public DTO_KimAddress()
        {

        }
        /// <summary>
        /// Writes the backing field directly and bypasses the Address setter, so User and Host come
        /// from the given MailAddress without reparsing.
        /// </summary>
        public DTO_KimAddress(MailAddress  mailAddress):this()
        {
            if(mailAddress != null)
            {
                this.address = mailAddress.Address;
                this.DisplayName = mailAddress.DisplayName;
                this.User = mailAddress.User;
                this.Host = mailAddress.Host;
            }
        }

        public DTO_KimAddress(KimMailAddress mailAddress) : this()
        {
            if (mailAddress != null)
            {

                this.Address = mailAddress.Address;
                this.DisplayName = mailAddress.DisplayName;
            }
        }

        public string Address
        {
            get { return address; }
            set 
            { 
                this.address = value;
                if (!String.IsNullOrEmpty(this.address))
                {
                    try
                    {
                        MailAddress mailAddress = new MailAddress(this.address);
                        this.User = mailAddress.User;
                        this.Host = mailAddress.Host;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    this.User = "";
                    this.Host = "";
                }

            }
        }

        public string DisplayName { get; set; }
        public string User { get; internal set; }
        public string Host { get; internal set; }

        public static explicit operator KimMailAddress(DTO_KimAddress v)
        {
            return new KimMailAddress(v);
        }

      
    }
}
