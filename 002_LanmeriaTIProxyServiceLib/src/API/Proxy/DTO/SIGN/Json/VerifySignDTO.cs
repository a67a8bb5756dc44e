/*
 * Groups options, documents and an error object for signing and signature-verification requests.
 * All are plain settable properties with no defaults, so the arrays and option objects start null.
 */
using Lanmeria.TIProxyService.Lib.DB.EAU.Model;
using Serilog;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.SIGN.Json;

public class VerifySignFileParams
{
   public VerifySignOptions VerifySignOptions { get; set; }

    public VerifySignDocuments[] VerifySignDocuments { get; set; }

    public VerifyError VerifyError { get; set; }
}
public class SignFileParams
{
    public SignOptions SignOptions { get; set; }
    

    public SignDocuments[] SignDocuments { get; set; }

    public SignError SignError { get; set; }
}
public class SignOptions
{
    /// <summary>
    /// SignatureType is free text, and nothing here restricts its value.
    /// </summary>
    public string SignatureType { get; set; }
    public bool IncludeEContent { get; set; }
    public bool IncludeRevocationInfo { get; set; }
    public bool UseSMCB { get; set; }

  
}
