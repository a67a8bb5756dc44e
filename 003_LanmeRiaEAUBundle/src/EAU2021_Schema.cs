namespace LanmeRia.EAUBundle {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1", IsNullable=false)]
    public class eaudata {
        
        private string datumField;
        
        private string erstbescheinigungField;
        
        private string arbeitsunfallField;
        
        private string berufskrankheitField;
        
        private string durchgangsarztField;
        
        private string arbeitsunfaeigSeitField;
        
        private string vorausArbeitsunfaeigField;
        
        private string festgestelltAmField;
        
        private string sonstigerUnfallField;
        
        private string versorgungsleidenField;
        
        private string leistungenZurMedRehField;
        
        private string stufenweiseWiedereinglField;
        
        private string sonstigeField;
        
        private string diagnosetextField;
        
        private string kBV_PruefnummerField;
        
        private eaudataKrankengeld krankengeldField;
        
        private eaudataKrankenkasse krankenkasseField;
        
        private eaudataPatient patientField;
        
        private eaudataArzt arztField;
        
        private eaudataAttester attesterField;
        
        private eaudataKlinikPraxis klinikPraxisField;
        
        private eaudataIcd[] diagnosenField;
        
        /// <remarks/>
        public string Datum {
            get {
                return this.datumField;
            }
            set {
                this.datumField = value;
            }
        }
        
        /// <remarks/>
        public string Erstbescheinigung {
            get {
                return this.erstbescheinigungField;
            }
            set {
                this.erstbescheinigungField = value;
            }
        }
        
        /// <remarks/>
        public string Arbeitsunfall {
            get {
                return this.arbeitsunfallField;
            }
            set {
                this.arbeitsunfallField = value;
            }
        }
        
        /// <remarks/>
        public string Berufskrankheit {
            get {
                return this.berufskrankheitField;
            }
            set {
                this.berufskrankheitField = value;
            }
        }
        
        /// <remarks/>
        public string Durchgangsarzt {
            get {
                return this.durchgangsarztField;
            }
            set {
                this.durchgangsarztField = value;
            }
        }
        
        /// <remarks/>
        public string ArbeitsunfaeigSeit {
            get {
                return this.arbeitsunfaeigSeitField;
            }
            set {
                this.arbeitsunfaeigSeitField = value;
            }
        }
        
        /// <remarks/>
        public string VorausArbeitsunfaeig {
            get {
                return this.vorausArbeitsunfaeigField;
            }
            set {
                this.vorausArbeitsunfaeigField = value;
            }
        }
        
        /// <remarks/>
        public string FestgestelltAm {
            get {
                return this.festgestelltAmField;
            }
            set {
                this.festgestelltAmField = value;
            }
        }
        
        /// <remarks/>
        public string SonstigerUnfall {
            get {
                return this.sonstigerUnfallField;
            }
            set {
                this.sonstigerUnfallField = value;
            }
        }
        
        /// <remarks/>
        public string Versorgungsleiden {
            get {
                return this.versorgungsleidenField;
            }
            set {
                this.versorgungsleidenField = value;
            }
        }
        
        /// <remarks/>
        public string LeistungenZurMedReh {
            get {
                return this.leistungenZurMedRehField;
            }
            set {
                this.leistungenZurMedRehField = value;
            }
        }

        /// <remarks/>
        public string StufenweiseWiedereingl {
            get {
                return this.stufenweiseWiedereinglField;
            }
            set {
                this.stufenweiseWiedereinglField = value;
            }
        }

        /// <remarks/>
        public string Sonstige {
            get {
                return this.sonstigeField;
            }
            set {
                this.sonstigeField = value;
            }
        }
        
        /// <remarks/>
        public string Diagnosetext {
            get {
                return this.diagnosetextField;
            }
            set {
                this.diagnosetextField = value;
            }
        }
        
        /// <remarks/>
        public string KBV_Pruefnummer {
            get {
                return this.kBV_PruefnummerField;
            }
            set {
                this.kBV_PruefnummerField = value;
            }
        }
        
        /// <remarks/>
        public eaudataKrankengeld Krankengeld {
            get {
                return this.krankengeldField;
            }
            set {
                this.krankengeldField = value;
            }
        }
        
        /// <remarks/>
        public eaudataKrankenkasse Krankenkasse {
            get {
                return this.krankenkasseField;
            }
            set {
                this.krankenkasseField = value;
            }
        }
        
        /// <remarks/>
        public eaudataPatient Patient {
            get {
                return this.patientField;
            }
            set {
                this.patientField = value;
            }
        }
        
        /// <remarks/>
        public eaudataArzt Arzt {
            get {
                return this.arztField;
            }
            set {
                this.arztField = value;
            }
        }
        
        /// <remarks/>
        public eaudataAttester Attester {
            get {
                return this.attesterField;
            }
            set {
                this.attesterField = value;
            }
        }
        
        /// <remarks/>
        public eaudataKlinikPraxis KlinikPraxis {
            get {
                return this.klinikPraxisField;
            }
            set {
                this.klinikPraxisField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Icd")]
        public eaudataIcd[] Diagnosen {
            get {
                return this.diagnosenField;
            }
            set {
                this.diagnosenField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class eaudataKrankengeld {
        
        private string siebteWocheField;
        
        private string endbescheinigungField;
        
        /// <remarks/>
        public string SiebteWoche {
            get {
                return this.siebteWocheField;
            }
            set {
                this.siebteWocheField = value;
            }
        }
        
        /// <remarks/>
        public string Endbescheinigung {
            get {
                return this.endbescheinigungField;
            }
            set {
                this.endbescheinigungField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class eaudataKrankenkasse {
        
        private string ikField;
        
        private string kostentraegerField;
        
        private string besonderePgField;
        
        private string dmpField;
        
        private string wopField;
        
        private string statusField;
        
        private string versicherungsbeginnField;
        
        private string versicherungsendeField;
        
        /// <remarks/>
        public string IK {
            get {
                return this.ikField;
            }
            set {
                this.ikField = value;
            }
        }
        
        /// <remarks/>
        public string Kostentraeger {
            get {
                return this.kostentraegerField;
            }
            set {
                this.kostentraegerField = value;
            }
        }
        
        /// <remarks/>
        public string BesonderePg {
            get {
                return this.besonderePgField;
            }
            set {
                this.besonderePgField = value;
            }
        }
        
        /// <remarks/>
        public string Dmp {
            get {
                return this.dmpField;
            }
            set {
                this.dmpField = value;
            }
        }
        
        /// <remarks/>
        public string Wop {
            get {
                return this.wopField;
            }
            set {
                this.wopField = value;
            }
        }
        
        /// <remarks/>
        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public string Versicherungsbeginn {
            get {
                return this.versicherungsbeginnField;
            }
            set {
                this.versicherungsbeginnField = value;
            }
        }
        
        /// <remarks/>
        public string Versicherungsende {
            get {
                return this.versicherungsendeField;
            }
            set {
                this.versicherungsendeField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class eaudataPatient {
        
        private string patientennummerField;
        
        private string nameField;
        
        private string vornameField;
        
        private string gebDatumField;
        
        private string strasseField;
        
        private string hausnummerField;
        
        private string plzField;
        
        private string ortField;
        
        private string natField;
        
        private string versichertennummerField;
        
        private string statusField;
        
        private string titelField;
        
        private string vorsatzwortField;
        
        private string namenszusatzField;
        
        private string anschriftenzusatzField;
        
        /// <remarks/>
        public string Patientennummer {
            get {
                return this.patientennummerField;
            }
            set {
                this.patientennummerField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Vorname {
            get {
                return this.vornameField;
            }
            set {
                this.vornameField = value;
            }
        }
        
        /// <remarks/>
        public string GebDatum {
            get {
                return this.gebDatumField;
            }
            set {
                this.gebDatumField = value;
            }
        }
        
        /// <remarks/>
        public string Strasse {
            get {
                return this.strasseField;
            }
            set {
                this.strasseField = value;
            }
        }
        
        /// <remarks/>
        public string Hausnummer {
            get {
                return this.hausnummerField;
            }
            set {
                this.hausnummerField = value;
            }
        }
        
        /// <remarks/>
        public string Plz {
            get {
                return this.plzField;
            }
            set {
                this.plzField = value;
            }
        }
        
        /// <remarks/>
        public string Ort {
            get {
                return this.ortField;
            }
            set {
                this.ortField = value;
            }
        }
        
        /// <remarks/>
        public string Nat {
            get {
                return this.natField;
            }
            set {
                this.natField = value;
            }
        }
        
        /// <remarks/>
        public string Versichertennummer {
            get {
                return this.versichertennummerField;
            }
            set {
                this.versichertennummerField = value;
            }
        }
        
        /// <remarks/>
        public string Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        /// <remarks/>
        public string Titel {
            get {
                return this.titelField;
            }
            set {
                this.titelField = value;
            }
        }
        
        /// <remarks/>
        public string Vorsatzwort {
            get {
                return this.vorsatzwortField;
            }
            set {
                this.vorsatzwortField = value;
            }
        }
        
        /// <remarks/>
        public string Namenszusatz {
            get {
                return this.namenszusatzField;
            }
            set {
                this.namenszusatzField = value;
            }
        }
        
        /// <remarks/>
        public string Anschriftenzusatz {
            get {
                return this.anschriftenzusatzField;
            }
            set {
                this.anschriftenzusatzField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class eaudataArzt {
        
        private string arztNrField;
        
        private string lANRField;
        
        private string prefixField;
        
        private string nameField;
        
        private string vornameField;
        
        private string berufsbezeichnungField;
        
        private string vorsatzwortField;
        
        private string namenszusatzField;
        
        private string aSVTeamnummerField;
        
        /// <remarks/>
        public string ArztNr {
            get {
                return this.arztNrField;
            }
            set {
                this.arztNrField = value;
            }
        }
        
        /// <remarks/>
        public string LANR {
            get {
                return this.lANRField;
            }
            set {
                this.lANRField = value;
            }
        }
        
        /// <remarks/>
        public string Prefix {
            get {
                return this.prefixField;
            }
            set {
                this.prefixField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Vorname {
            get {
                return this.vornameField;
            }
            set {
                this.vornameField = value;
            }
        }
        
        /// <remarks/>
        public string Berufsbezeichnung {
            get {
                return this.berufsbezeichnungField;
            }
            set {
                this.berufsbezeichnungField = value;
            }
        }
        
        /// <remarks/>
        public string Vorsatzwort {
            get {
                return this.vorsatzwortField;
            }
            set {
                this.vorsatzwortField = value;
            }
        }
        
        /// <remarks/>
        public string Namenszusatz {
            get {
                return this.namenszusatzField;
            }
            set {
                this.namenszusatzField = value;
            }
        }
        
        /// <remarks/>
        public string ASVTeamnummer {
            get {
                return this.aSVTeamnummerField;
            }
            set {
                this.aSVTeamnummerField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class eaudataAttester {
        
        private string arztNrField;
        
        private string lANRField;
        
        private string prefixField;
        
        private string nameField;
        
        private string vornameField;
        
        private int typField;
        
        private string berufsbezeichnungField;
        
        private string vorsatzwortField;
        
        private string namenszusatzField;
        
        private string aSVTeamnummerField;
        
        /// <remarks/>
        public string ArztNr {
            get {
                return this.arztNrField;
            }
            set {
                this.arztNrField = value;
            }
        }
        
        /// <remarks/>
        public string LANR {
            get {
                return this.lANRField;
            }
            set {
                this.lANRField = value;
            }
        }
        
        /// <remarks/>
        public string Prefix {
            get {
                return this.prefixField;
            }
            set {
                this.prefixField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Vorname {
            get {
                return this.vornameField;
            }
            set {
                this.vornameField = value;
            }
        }
        
        /// <remarks/>
        public int Typ {
            get {
                return this.typField;
            }
            set {
                this.typField = value;
            }
        }
        
        /// <remarks/>
        public string Berufsbezeichnung {
            get {
                return this.berufsbezeichnungField;
            }
            set {
                this.berufsbezeichnungField = value;
            }
        }
        
        /// <remarks/>
        public string Vorsatzwort {
            get {
                return this.vorsatzwortField;
            }
            set {
                this.vorsatzwortField = value;
            }
        }
        
        /// <remarks/>
        public string Namenszusatz {
            get {
                return this.namenszusatzField;
            }
            set {
                this.namenszusatzField = value;
            }
        }
        
        /// <remarks/>
        public string ASVTeamnummer {
            get {
                return this.aSVTeamnummerField;
            }
            set {
                this.aSVTeamnummerField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class eaudataKlinikPraxis {
        
        private string ikField;
        
        private string bSNrField;
        
        private string nameField;
        
        private string strasseField;
        
        private string hausnummerField;
        
        private string plzField;
        
        private string ortField;
        
        private string natField;
        
        private string telField;
        
        private string faxField;
        
        private string eMailField;
        
        /// <remarks/>
        public string IK {
            get {
                return this.ikField;
            }
            set {
                this.ikField = value;
            }
        }
        
        /// <remarks/>
        public string BSNr {
            get {
                return this.bSNrField;
            }
            set {
                this.bSNrField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Strasse {
            get {
                return this.strasseField;
            }
            set {
                this.strasseField = value;
            }
        }
        
        /// <remarks/>
        public string Hausnummer {
            get {
                return this.hausnummerField;
            }
            set {
                this.hausnummerField = value;
            }
        }
        
        /// <remarks/>
        public string Plz {
            get {
                return this.plzField;
            }
            set {
                this.plzField = value;
            }
        }
        
        /// <remarks/>
        public string Ort {
            get {
                return this.ortField;
            }
            set {
                this.ortField = value;
            }
        }
        
        /// <remarks/>
        public string Nat {
            get {
                return this.natField;
            }
            set {
                this.natField = value;
            }
        }
        
        /// <remarks/>
        public string Tel {
            get {
                return this.telField;
            }
            set {
                this.telField = value;
            }
        }
        
        /// <remarks/>
        public string Fax {
            get {
                return this.faxField;
            }
            set {
                this.faxField = value;
            }
        }
        
        /// <remarks/>
        public string eMail {
            get {
                return this.eMailField;
            }
            set {
                this.eMailField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.vendor.example/2021/XML/KA/eaudata/1")]
    public class eaudataIcd {
        
        private string versionField;
        
        private string sicherheitField;
        
        private string lokalisationField;
        
        private string valueField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Sicherheit {
            get {
                return this.sicherheitField;
            }
            set {
                this.sicherheitField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Lokalisation {
            get {
                return this.lokalisationField;
            }
            set {
                this.lokalisationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
