/*
 * Service configuration read under the XML root TIProxyServiceConfig, adding debug flags and a
 * path string to the base settings. Its check always succeeds, returning true with an empty
 * message list.
 */
using Lanmeria.Libs.Utils;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lanmeria.TIProxyService.Lib
{
    [XmlRoot("TIProxyServiceConfig", IsNullable = false)]
    public class TIProxyServiceConfig : ServiceConfigBase
    {
        public DebugFlags Debug;
        public string KAPath = "";
        public override bool CheckConfig(out List<string> Message)
        {
            Message = new List<string>();

            return Message.Count == 0;
        }
    }
}
