using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum ActClassSupply
{
    SPLY,
    DIET,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum ActClinicalDocument
{
    DOCCLIN,
    CDALVLONE,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum ActRelationshipFulfills
{
    FLFS,
    OCCR,
    OREF,
    SCH,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum ActRelationshipHasComponent
{
    COMP,
    ARR,
    CTRLV,
    DEP,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum BinaryDataEncoding
{
    B64,
    TXT,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum CompressionAlgorithm
{
    DF,
    GZ,
    Z,
    ZL,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum EntityClassDevice
{
    DEV,
    CER,
    MODDV,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum EntityClassPlace
{
    PLC,
    CITY,
    COUNTRY,
    COUNTY,
    PROVINCE,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum EntityDeterminerDetermined
{
    KIND,
    QUANTIFIED_KIND,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum IntegrityCheckAlgorithm
{
    [XmlEnum("SHA-1")]
    SHA1,
    [XmlEnum("SHA-256")]
    SHA256,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3", IncludeInSchema = false)]
public enum ItemsChoiceType
{
    center,
    high,
    low,
    width,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3", IncludeInSchema = false)]
public enum ItemsChoiceType1
{
    center,
    high,
    low,
    width,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3", IncludeInSchema = false)]
public enum ItemsChoiceType2
{
    center,
    high,
    low,
    width,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3", IncludeInSchema = false)]
public enum ItemsChoiceType3
{
    center,
    high,
    low,
    width,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3", IncludeInSchema = false)]
public enum ItemsChoiceType4
{
    center,
    high,
    low,
    width,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3", IncludeInSchema = false)]
public enum ItemsChoiceType5
{
    center,
    high,
    low,
    width,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3", IncludeInSchema = false)]
public enum ItemsChoiceType6
{
    center,
    high,
    low,
    width,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum ParticipationPhysicalPerformer
{
    PRF,
    DIST,
    PPRF,
    SPRF,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum ParticipationTargetLocation
{
    LOC,
    DST,
    ELOC,
    ORG,
    RML,
    VIA,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum ParticipationTargetSubject
{
    SBJ,
    SPC,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum ProbabilityDistributionType
{
    B,
    E,
    F,
    G,
    LN,
    N,
    T,
    U,
    X2,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum RoleClassManufacturedProduct
{
    MANU,
    THER,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum RoleClassServiceDeliveryLocation
{
    SDLOC,
    DSDLOC,
    ISDLOC,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum RoleClassSpecimen
{
    SPEC,
    ALQT,
    ISLT,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(Namespace = "urn:hl7-org:v3")]
public enum SetOperator
{
    A,
    E,
    H,
    I,
    P,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
public enum StrucDocColAlign
{
    left,
    center,
    right,
    justify,
    @char,
}

[Serializable]
[GeneratedCode("xsd", "4.8.3928.0")]
[XmlType(AnonymousType = true, Namespace = "urn:hl7-org:v3")]
public enum StrucDocColValign
{
    top,
    middle,
    bottom,
    baseline,
}
