// Stands in for the quant-platform server: starts QuantPlatformServer on localhost until Ctrl+C.
using System;
using System.Globalization;
using System.Threading;

namespace QuantServer
{
    public static class Program
    {
        /// <summary>
        /// The port is the first argument, else the setting VELLAVEL_SERVER_PORT, else 5080.
        /// </summary>
        public static void Main(string[] args)
        {
            var port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("VELLAVEL_SERVER_PORT") ?? "5080", CultureInfo.InvariantCulture);
            var server = new QuantPlatformServer();
            server.Start(port);
            Console.WriteLine("Quant-platform stand-in listening on http://localhost:{0}/ (Ctrl+C stops it)", port);
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.Wait();
            server.Stop();
        }
    }
}
