/*
 * Signer's time, signature code, LANR, BSNR and person. The writer places LANR and BSNR as id
 * extensions.
 */
using System;

namespace Lanmeria.TIProxyService.Lib.eArztBrief
{
    public class LegalAuthenticator_
    {
        public DateTime Time { get; set; }
        public string SignatureCode { get; set; }
        public string LANR { get; set; }
        public string BSNR { get; set; }
        public Person_ AssignedPerson { get; set; }
    }
}
