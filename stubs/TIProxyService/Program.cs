// Plain stand-in for the TI proxy service: the Windows service (not part of this tree) that drives
// the TI connector and the card terminals for the workplaces. It hosts the client's own contract
// (ProxyClientTransfer with callback ProxyClientTransferCallback) at the address in its .exe.config,
// keeps what it is told in memory and answers from cards.json beside it. It talks to no connector,
// no card and no TI service; its signatures are hashes, not qualified signatures.
// A console line "remove <handle>" or "insert <handle>" takes a card out of its terminal or puts it back.
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Stubs.Din66003;

namespace TIProxyServiceStandIn
{
    class Program
    {
        static void Main(string[] args)
        {
            Encoding.RegisterProvider(new Din66003EncodingProvider());
            var data = JsonConvert.DeserializeObject<StandInData>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cards.json")));
            var service = new ProxyService(data);
            var host = new ServiceHost(service);
            host.Open();
            foreach (var endpoint in host.Description.Endpoints)
                Console.WriteLine("TI proxy service stand-in listening at " + endpoint.Address + " (Ctrl+C ends it; remove <handle>, insert <handle>)");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && (words[0] == "remove" || words[0] == "insert"))
                    Console.WriteLine(service.MoveCard(words[1], words[0] == "insert"));
                else if (words.Length > 0)
                    Console.WriteLine("remove <handle> | insert <handle>");
            }
            // Without console input it goes on serving.
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
