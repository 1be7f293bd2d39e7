// Starts the upload services' stand-in (UploadServers) until it is stopped, and prints the host setting:
//   dotnet run --project stubs/UploadServers -- FOLDER [TOKEN_LIFETIME_SECONDS] [VIDELLO_KEY] [PROJECT...]
using System;
using System.Linq;
using System.Threading;

namespace StandIns
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("usage: UploadServers FOLDER [TOKEN_LIFETIME_SECONDS] [VIDELLO_KEY] [PROJECT...]");
                return;
            }
            var lifetime = args.Length > 1 ? double.Parse(args[1], System.Globalization.CultureInfo.InvariantCulture) : 3600;
            var key = args.Length > 2 ? args[2] : "vidello-key";
            var projects = args.Length > 3 ? args.Skip(3).ToArray() : new[] { "Demo" };
            using var servers = new UploadServers(args[0], lifetime, key, "YOUR_VIDELLO_SECRET_KEY", projects);
            Console.WriteLine("TELNEMEX_HOSTS=" + servers.HostEntries);
            Console.WriteLine("Vidello key: " + key + "; projects: " + string.Join(", ", projects));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
