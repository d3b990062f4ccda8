// Stand-in for the InstantPictureWeb photo server: runs Server on 127.0.0.1 from a folder until the time limit (or Enter at a terminal).
using System;
using System.Threading;

namespace InstantPictureWeb
{
    public static class Program
    {
        /// <summary>InstantPictureWeb.exe folder [port] [seconds, default 600]</summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: InstantPictureWeb.exe folder [port] [seconds]");
                return 1;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            int seconds = args.Length > 2 ? int.Parse(args[2]) : 600;
            using (Server server = new Server(args[0], port))
            {
                Console.WriteLine("InstantPictureWebServer=" + server.Address);
                Thread reader = new Thread(() => { if (Console.IsInputRedirected) Thread.Sleep(Timeout.Infinite); else Console.ReadLine(); }) { IsBackground = true };
                reader.Start();
                reader.Join(seconds * 1000);
            }
            return 0;
        }
    }
}
