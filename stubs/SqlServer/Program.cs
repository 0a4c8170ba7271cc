// Starts the stand-in for SQL Server (see TdsServer.cs), which exists because SQL Server cannot
// run on these machines: dotnet run --project stubs/SqlServer -- <port> <seed.sql>
using System;
using System.IO;
using System.Threading;

namespace MigrationLegacy.Stubs.SqlServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn <port, 0 for a free one> <seed.sql>");
                return 2;
            }

            var server = new TdsServer(File.ReadAllText(args[1]));
            Console.WriteLine("Listening on 127.0.0.1," + server.Start(int.Parse(args[0])));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
