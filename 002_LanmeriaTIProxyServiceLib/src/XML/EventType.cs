namespace Lanmeria.TIProxyService.Lib.XML
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
    public enum EventType
    {

        /// <remarks/>
        Operation,

        /// <remarks/>
        Security,

        /// <remarks/>
        Infrastructure,

        /// <remarks/>
        Business,

        /// <remarks/>
        Other,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://ws.gematik.de/conn/EventService/v7.2")]
    public enum EventSeverityType
    {

        /// <remarks/>
        Info,

        /// <remarks/>
        Warning,

        /// <remarks/>
        Error,

        /// <remarks/>
        Fatal,
    }
}
