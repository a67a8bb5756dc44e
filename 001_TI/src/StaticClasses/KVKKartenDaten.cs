/*
 * Holds card data both as the Base64 string passed in and as the KVKVersicherungsdatenTemplate
 * built from its decoded bytes, which throws on invalid Base64. Setting either property later
 * leaves the other one unchanged.
 */
using Lanmeria.Libs.Utils;
using System;

namespace TI.StaticClasses
{
    public class KVKKartenDaten
    {
        private KVKVersicherungsdatenTemplate kvk;
        private string kvkasn1;

        public KVKKartenDaten(string kvkasn1)
        {
			this.kvkasn1 = kvkasn1;
			kvk = new KVKVersicherungsdatenTemplate(Convert.FromBase64String(kvkasn1));
		}

		public KVKVersicherungsdatenTemplate KvkDaten {
			get => kvk;
			set => kvk = value;
		}

        public string KVKASN1 { get => kvkasn1; set => kvkasn1 = value; }
    }
}
