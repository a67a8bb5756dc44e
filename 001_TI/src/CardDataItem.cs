/*
 * Holds one smart card's data as strings and nullable dates, filled from a dynamically typed
 * source object or set property by property. The dynamic constructor maps the source's fields onto
 * the properties, turning the numeric card type into descriptive text. Vornamen, PNStatus and
 * PNDatum are left for callers to set. PNStatusText is computed from PNStatus on each read.
 */
using Lanmeria.Libs.Utils.Extensions;
using Lanmeria.TIProxyService.Lib.ENUM;
using System;



namespace TI
{
  public  class CardDataItem

    {
        public CardDataItem()
        {

        }
        /// <summary>
        /// Source members are bound at runtime, so a missing member or a value that can't convert
        /// to the target property type fails only when this runs. The empty constructor runs first
        /// via this().
        /// </summary>
        public CardDataItem(dynamic o) : this()
        {
            // The raw card type is cast to CardTypeEnum, and the text from the GetDescription
            // extension is stored instead of the number.
            CardType = ((TIEnums.CardTypeEnum)(o.CardType)).GetDescription();
            Name = o.CardHolderName;
            Versichertennummer = o.Kvnr;
            CardHandle = o.CardHandle;
            ICCSN = o.Iccsn;
            // SlotId and CtId go into string properties, so the source must hold values that
            // convert to string.
            Slot = o.SlotId;
            Terminal = o.CtId;
            // Both dates are nullable and stay null when the source holds null.
            InsertTime = o.InsertTime;
            CertExpirationDate = o.CertificateExpirationDate;
        }
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The dynamic constructor never assigns this, so it stays null unless set directly.
        /// </summary>
        private string vornamen;
        public string Vornamen
        {
            get
            {
                return vornamen;
            }
            set
            {
                vornamen = value;
            }
        }
        private string cardType;
        public string CardType
        {
            get
            {
                return cardType;
            }
            set
            {
                cardType = value;
            }
        }
        private string versichertennummer;
        public string Versichertennummer
        {
            get
            {
                return versichertennummer;
            }
            set
            {
                versichertennummer = value;
            }
        }
        private string cardhandle;
        public string CardHandle
        {
            get
            {
                return cardhandle;
            }
            set
            {
                cardhandle = value;
            }
        }
        private string iccsn;
        public string ICCSN
        {
            get
            {
                return iccsn;
            }
            set
            {
                iccsn = value;
            }
        }
        private string terminal;
        public string Terminal
        {
            get
            {
                return terminal;
            }
            set
            {
                terminal = value;
            }
        }
        private string slot;
        public string Slot
        {
            get
            {
                return slot;
            }
            set
            {
                slot = value;
            }
        }
        private DateTime? inserttime;
        public DateTime? InsertTime
        {
            get
            {
                return inserttime;
            }
            set
            {
                inserttime = value;
            }
        }
        private DateTime? certexpirationdate;
        public DateTime? CertExpirationDate
        {
            get
            {
                return certexpirationdate;
            }
            set
            {
                certexpirationdate = value;
            }
        }



        /// <summary>
        /// Until set, this holds the enum's zero value.
        /// </summary>
        public TIEnums.PNErgebnis PNStatus
        {
            get; set;
        }


        public string PNStatusText
        {
            get
            {
                // The enum name and its description are joined with " / " plus a trailing space,
                // so a member A described as "B" gives "A / B ".
                return PNStatus.ToString() + " / " + PNStatus.GetDescription() + " ";
            }
        }
        /// <summary>
        /// Like PNStatus, this is only set by callers; the dynamic constructor leaves it null.
        /// </summary>
        public DateTime? PNDatum { get; set; }
    }
}
