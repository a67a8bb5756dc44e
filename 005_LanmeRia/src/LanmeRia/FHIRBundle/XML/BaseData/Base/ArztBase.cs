/*
 * Holds a physician's data-contract fields and exposes the nested name's parts as flat properties
 * that read and write through to the NameBase in Name. As<T> builds a new T and copies values onto
 * it by reflection. It reads the writable properties declared on T's base type from this instance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanmeRia.FHIRBundle.XML.BaseData.Base
{
    [DataContract(Namespace = "http://www.vendor.example/2023/XML/KA/basedata:arzt")]
    public class ArztBase : IName, IArztBase
    {
        public ArztBase()
        {
            // The name forwarders below dereference Name directly, so it must not be null.
            // Assigning null to Name later makes them throw.
            Name = new NameBase();
        }

        [DataMember]
        [Required]
        public NameBase Name { get; set; }

        [DataMember]
        [Required]
        [StringLength(100, MinimumLength = 1)]
        public string ArztNr { get; set; }

        [DataMember]
        public string Berufsbezeichnung { get; set; }

        [DataMember]
        [Required]
        public string LANR { get; set; }

        [DataMember]
        public string ASVTeamnummer { get; set; }

        /// <summary>
        /// Each forwarder reads and writes the shared NameBase, so changing Nachname here also
        /// changes Name.Nachname.
        /// </summary>
        public string Nachname { get => ((IName)Name).Nachname; set => ((IName)Name).Nachname = value; }
        public string Vorname { get => ((IName)Name).Vorname; set => ((IName)Name).Vorname = value; }
        public string Namenszusatz { get => ((IName)Name).Namenszusatz; set => ((IName)Name).Namenszusatz = value; }
        public string Prefix { get => ((IName)Name).Prefix; set => ((IName)Name).Prefix = value; }
        public string Vorsatzwort { get => ((IName)Name).Vorsatzwort; set => ((IName)Name).Vorsatzwort = value; }

        public T As<T>()
        {
            Type type = typeof(T);
            object resultObject = Activator.CreateInstance(type);

            if (type.BaseType != null)
            {
                // T's base type must be ArztBase or a type this instance has, or GetValue cannot
                // read from this. Name is copied by reference, so the copy and the source share
                // one NameBase.
                System.Reflection.PropertyInfo[] baseTypeProperties = type.BaseType.GetProperties();
                foreach (var baseProp in baseTypeProperties)
                    if (baseProp.CanWrite)
                        baseProp.SetValue(resultObject, baseProp.GetValue(this, null), null);
            }

            return (T)resultObject;
        }
    }
}
