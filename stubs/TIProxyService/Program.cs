// Plain stand-in for the TI proxy service: the Windows service (not part of this tree) that drives
// the TI connector and the card terminals for the workplaces. It hosts the client's own contract
// (ProxyClientTransfer with callback ProxyClientTransferCallback) at the address in its .exe.config,
// keeps what it is told in memory and answers from cards.json beside it. It talks to no connector,
// no card and no TI service; its signatures are hashes, not qualified signatures.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Newtonsoft.Json;

namespace TIProxyServiceStandIn
{
    class Program
    {
        static void Main(string[] args)
        {
            var data = JsonConvert.DeserializeObject<StandInData>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cards.json")));
            var host = new ServiceHost(new ProxyService(data));
            host.Open();
            foreach (var endpoint in host.Description.Endpoints)
                Console.WriteLine("TI proxy service stand-in listening at " + endpoint.Address + " (Ctrl+C ends it)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
