// A stand-in for the account and subscription server, not the real service.
using System;
using System.Threading;

namespace UPSServerStub
{
    /// <summary>
    /// Serves the stand-in at the given prefix until the process is stopped.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Takes the listener prefix as its only optional argument.
        /// </summary>
        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://localhost:5080/ups/api/";
            var server = new StubServer(prefix);
            server.Start();
            Console.WriteLine("Listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
