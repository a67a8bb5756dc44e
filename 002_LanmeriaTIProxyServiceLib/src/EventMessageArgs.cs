/*
 * Turns an event object into flat string fields plus a key/value dictionary. The constructor
 * copies topic, type, severity and subscription ID, then calls ParamsToFields. ParamsToFields
 * stores every parameter in MessageParams. By reflection, it also writes the parameter's value
 * into any public field of the runtime type whose name equals the key, so subclasses can declare
 * fields that fill themselves from matching parameters.
 */
using Lanmeria.TIProxyService.Lib.XML;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Lanmeria.TIProxyService.Lib
{
    public class EventMessageArgs
    {
        public string Topic;
        public string Type;
        public string Severity;
        public string SubscriptionID;

        Dictionary<string, string> messageparameter = new Dictionary<string, string>();
        /// <summary>
        /// A null event leaves all four fields null and the dictionary empty.
        /// </summary>
        public EventMessageArgs(Event tievent)
        {
            if (tievent != null)
            {
                Topic = tievent.Topic;
                Type = tievent.Type.ToString();
                Severity = tievent.Severity.ToString();
                SubscriptionID = tievent.SubscriptionID;
                // An event without parameters (Message null) leaves MessageParams empty.
                ParamsToFields(tievent.Message ?? new EventParameter[0]);
            }
        }

        public Dictionary<string, string> MessageParams
        {
            get { return messageparameter; }
            set { messageparameter = value; }
        }

        public void ParamsToFields(EventParameter[] eventParameters)
        {
            // GetType() is the runtime type, so subclass fields are found along with the inherited
            // Topic, Type, Severity and SubscriptionID. A parameter keyed Topic therefore
            // overwrites the value set in the constructor.
            FieldInfo[] prars = GetType().GetFields();
            foreach (EventParameter p in eventParameters)
            {
                // Dictionary.Add throws on a repeated or null key, which stops the remaining
                // parameters from being processed.
                MessageParams.Add(p.Key, p.Value);
                foreach (FieldInfo f in prars)
                {
                    if (f.Name.Equals(p.Key))
                    {
                        // DateTime fields are declared by subclasses such as CardEventArgs.
                        if (f.FieldType == typeof(DateTime))
                        {
                            DateTime dt;
                            // TryParse follows the current culture's date formats, so the same
                            // text may parse on one machine and not on another.
                            if(DateTime.TryParse(p.Value, out dt))
                            {
                                f.SetValue(this, dt);
                            }
                            else
                            {
                                f.SetValue(this, p.Value);
                            }
                        }
                        else
                        {
                            f.SetValue(this, p.Value);
                        }
                        // Only the first field whose name matches the key is set.
                        break;
                    }
                }
            }
        }
    }
}
