using Lanmeria.TIProxyService.Lib.XML;
using System;

namespace Lanmeria.TIProxyService.Lib
{
    /// <summary>
    /// Card event (CARD/INSERTED, CARD/REMOVED); the fields are filled from the event parameters
    /// of the same name.
    /// </summary>
    public class CardEventArgs : EventMessageArgs
    {
        public string CardHandle;
        public string CardType;
        public string CtID;
        public string SlotID;
        public DateTime InsertTime;
        public string CardHolderName;
        public string KVNR;
        public DateTime CertExpirationDate;

        public CardEventArgs(Event tievent) : base(tievent)
        {
        }
    }
}
