/*
 * Plain public-field container mirroring a serialized exception together with fault parts such as
 * code, reason and action. Its nested detail holds a message ID, a timestamp and an array of trace
 * entries, each with an optional encoded detail value. It has no behaviour of its own; whatever
 * fills it sets the fields directly.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace Lanmeria.TIProxyService.Lib
{
    public class FaultEx
    {
        public string ClassName;
        public string Message;
        public object Data;
        public object InnerException;
        public string HelpUrl;
        public string StackTraceString;
        public string RemoteStackTraceString;
        public int RemoteStackIndex;
        public string ExceptionMethod;
        public long HResult;
        public string Source;
        public object WatsonBuckets;
        public object[] code;
        public object[] reason;
        public string messageFault;
        public string action;
        public Detail detail;

        public class TraceDetail
        {
            public string Encoding;
            public string Value;
        }

        public class Trace
        {
            public string EventID;
            public string Instance;
            public string LogReference;
            public string CompType;
            public string Code;
            public string Severity;
            public string ErrorType;
            public string ErrorText;
            public TraceDetail Detail;
        }

        public class Detail
        {
            public string MessageID;
            public DateTime Timestamp;
            /// <summary>
            /// May be null or hold any number of entries; nothing here ensures it is set.
            /// </summary>
            public Trace[] Trace;
        }
 
    }
}
