// Replacement of the Velrorex CRM web service for development and tests; not the real service.
using System;
using System.IO;
using System.Threading;

namespace VelrorexServer
{
    public static class Program
    {
        // VelrorexServer.exe [prefix] [data.json]
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            var server = new Server(prefix, data);
            server.Start();
            Console.WriteLine("listening on " + server.Prefix + " with " + Path.GetFullPath(data));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
