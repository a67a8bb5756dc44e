/*
 * Collects one outcome entry per prescription ID on top of the ResultBase fields. AddResult works
 * as an upsert: a later call for an ID that is already present overwrites that entry's status and
 * error text instead of adding a second entry.
 */
using Lanmeria.TIProxyService.Lib.ENUM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanmeria.TIProxyService.Lib.API.Proxy.DTO.ERP.Result
{
    public class SendERPResult : ResultBase
    {
        public List<SendERPResultItem> SendERPResults { get; set; } = new List<SendERPResultItem>();
        public void AddResult(
            string psid,
            SendERPResultItemStatus status,
            string error="")
        {
            // IDs match by ordinal string equality, and calling again without an error argument
            // resets any earlier message to empty.
            var result = SendERPResults.Where(x => x.PrescriptionId == psid).FirstOrDefault();
            if (result == null)
            {
                SendERPResults.Add(new SendERPResultItem() {
                    PrescriptionId = psid,                    
                    ErrorMessage = error,
                    Status = status
                });
            }
            else
            {
                result.ErrorMessage = error;
                result.Status = status;
            }
        }
    }
    public class SendERPResultItem
    {
        private string errorMessage;

        private bool isOk;

        public string PrescriptionId { get; set; }
        public bool IsOk
        {
            get {
                // IsOk is true only if it was set true and the message is empty. AddResult never
                // sets it, so new entries read false. The getter writes its answer back, so
                // reading it while a message exists keeps it false even after the message is
                // cleared.
                isOk = (String.IsNullOrEmpty(this.errorMessage) && isOk);
                return isOk;

            }
            set { this.isOk = value; }
        }
        public string ErrorMessage { get { return errorMessage; } set { errorMessage = value; } }

        public SendERPResultItemStatus Status { set; get; }
    }
}
