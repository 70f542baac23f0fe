// Stand-in of the cloud API (a server that can't be had here); see CloudServer.
// Usage: mono Cloud.Api.Stub.exe <port> <cloud data .json>
using System;
using System.Threading;

namespace Cloud.Api.Stub
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = 0;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Cloud.Api.Stub.exe <port> <cloud data .json>");
                Environment.Exit(2);
            }

            new CloudServer(port, args[1]).Start();
            Console.WriteLine("Cloud API stand-in on http://localhost:{0}/ over {1}", port, args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
