/*
 * Mail address model with a display name that converts to and from System.Net.Mail, MimeKit and
 * API address types. A MimeKit address is taken in its string form and parsed by MailAddress. A
 * null DTO or MailAddress gives an instance with both fields null.
 */
using MimeKit;
using System.Net.Mail;
using Lanmeria.TIProxyService.Lib.API.Proxy.DTO.KIM;


namespace Lanmeria.TIProxyService.Lib.DB.KIM.Model
{
	public class KimMailAddress
	{
		public KimMailAddress()
		{

		}

		public KimMailAddress(string mailaddress)
			: this()
		{
			Address = mailaddress;
		}

		public KimMailAddress(DTO_KimAddress mailaddress)
			: this()
		{
			if (mailaddress == null)
				return;
			Address = mailaddress.Address;
			DisplayName = mailaddress.DisplayName;
		}

		public KimMailAddress(MailAddress mailaddress)
			: this()
		{
			if (mailaddress == null)
				return;
			Address = mailaddress.Address;
			DisplayName = mailaddress.DisplayName;
		}

		public KimMailAddress(InternetAddress mailaddress)
			: this(new MailAddress(mailaddress?.ToString()))
		{
		}

		public string Address { get; set; }
		public string DisplayName { get; set; }

		public static explicit operator DTO_KimAddress(KimMailAddress v) => new DTO_KimAddress(v);

		/// <summary>
		/// A null instance maps to null instead of throwing.
		/// </summary>
		public static explicit operator MailAddress(KimMailAddress v)
		{
			if (v == null)
			{
				return null;
			}
			return new MailAddress(v.Address, v.DisplayName);
		}

		public static explicit operator KimMailAddress(MailAddress v) => new KimMailAddress(v);

		public static explicit operator KimMailAddress(InternetAddress v) => new KimMailAddress(v);

		/// <summary>
		/// With display name D and address A this yields "D" &lt;A&gt;; with an empty display name
		/// it yields only &lt;A&gt;.
		/// </summary>
		public static explicit operator string(KimMailAddress v)
		{
			if (!string.IsNullOrEmpty(v.DisplayName))
			{
				return $"\"{v.DisplayName}\" <{v.Address}>";
			}
			return $"<{v.Address}>";
		}
	}
}
