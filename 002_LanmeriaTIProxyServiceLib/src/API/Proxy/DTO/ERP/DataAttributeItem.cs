using System.Runtime.Serialization;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP;
/// <summary>
/// Name and value pair, serialized as lowercase "name" and "value".
/// </summary>
[DataContract]
public class DataAttributeItem
{
        /// <summary>
        /// Bedeutung des DataAttributes
        /// </summary>
        [DataMember(Name="name")]
        public string Name { get; set; }
        /// <summary>
        /// Parameter (Wert) des DataAttributes
        /// </summary>
        [DataMember(Name = "value")]
        public string Value { get; set; }
        
}
