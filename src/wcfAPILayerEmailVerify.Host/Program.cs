using System;
using System.ServiceModel.Web;

namespace wcfAPILayerEmailVerify.Host
{
    // Console host that does IIS's part: serves cPushRecipients on the base address of the first argument.
    public class cProgram
    {
        public static void Main(string[] args)
        {
            string sBaseAddress = (args.Length > 0) ? args[0] : "http://localhost:8090/";
            WebServiceHost host = new WebServiceHost(typeof(cPushRecipients), new Uri(sBaseAddress));
            host.Open();
            Console.WriteLine("wcfAPILayerEmailVerify serving at {0}; press Enter to stop.", sBaseAddress);
            // Blocks until a line arrives on standard input; the host test sends one and waits up
            // to ten seconds for exit.
            Console.ReadLine();
            host.Close();
        }
    }
}
