// A stand-in for the document management service and its sign-in, for trying the program on this
// machine: serves the data file named on the command line on localhost until it is stopped.
using System;
using System.Threading;

namespace DocumentServiceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: DocumentServiceStandIn.exe PORT DATA-FILE.json");
                return 2;
            }
            var service = new StandInService(StandInService.Load(args[1]), port);
            service.Start();
            Console.WriteLine($"Document service stand-in on http://localhost:{port}/ serving {args[1]}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
