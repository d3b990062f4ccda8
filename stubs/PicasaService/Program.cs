// Stand-in for the Picasa Web Albums data service, run on its own: PicasaService.exe FOLDER [PORT].
using System;

namespace PicasaService
{
    public static class Program
    {
        /// <summary>
        /// Serves FOLDER (one subfolder per user, one subfolder of it per album) on 127.0.0.1 until
        /// Enter is pressed (at most a day). Point the Google.GData stand-in at it with
        /// GDATA_SERVICE_URL.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PicasaService.exe FOLDER [PORT]");
                return 2;
            }
            using (PicasaWebService service = new PicasaWebService(args[0]))
            {
                service.Start(args.Length > 1 ? int.Parse(args[1]) : 0, TimeSpan.FromDays(1));
                Console.WriteLine("GDATA_SERVICE_URL=" + service.BaseUrl);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
