/*
 * Carries the data of one prescription, such as its bundle XML, signer, access code, status, dates
 * and binary payloads. Only PrescriptionID is set by the constructor, and every other property
 * keeps its default until assigned.
 */
using System;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;

public class ERPData
{
    public ERPData(string prescriptionId)
    {
        this.PrescriptionID = prescriptionId;
    }

    public string TaskID { get; set; }
    public string BundleID { get; set; }
    public string PrescriptionID { get; set; }
    public string PrescriptionGroupID { get; set; }
    public Byte[] BundleXML { get; set; }
    public string SignerHBAICCSN  { get; set; }
    public string SignerHBAName { get; set; }
    public string AccessCode { get; set; }
    public string ActionId { get; set; }      
    public string Tenant { get; set; }
    public string EpisodeKey { get; set; }
    public string LANr { get; set; }
    /// <summary>
    /// Null until assigned, because the constructor creates no array.
    /// </summary>
    public DataAttributeItem[] DataAttributes { get; set; }


    public PrescriptionStatus PrescriptionStatus { get; set; }
    /// <summary>
    /// Dates that are never assigned read as DateTime.MinValue, since DateTime is a value type.
    /// </summary>
    public DateTime CreateDate { get; set; }
    public DateTime SignDate { get; set; }
    public DateTime ActivateDate { get; set; }
    public DateTime StornoDate { get; set; }
    public string WPId { get; set; }
    public string StatusText { get; set; }
    public string ValidatorOperationOutcome { get; set; }
    public byte[] TaskXML { get; set; }
    public byte[] SignBundleData { get; set; }
    public byte[] PreviewPNG { get; set; }

}
