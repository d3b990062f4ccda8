// Stand-in for Flickr's web service, run on its own: FlickrService.exe FOLDER [PORT [API_KEY SECRET]].
using System;

namespace FlickrService
{
    public static class Program
    {
        /// <summary>
        /// Serves FOLDER (one subfolder per account, one subfolder of it per photoset) on 127.0.0.1
        /// until Enter is pressed (at most a day). Point the FlickrNet stand-in at it with
        /// FLICKR_SERVICE_URL. The key and secret default to the ones 015_FlickrPlugin carries.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FlickrService.exe FOLDER [PORT [API_KEY SECRET]]");
                return 2;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 0;
            string key = args.Length > 3 ? args[2] : "YOUR_FLICKR_API_KEY";
            string secret = args.Length > 3 ? args[3] : "YOUR_FLICKR_SECRET";
            using (FlickrWebService service = new FlickrWebService(args[0], key, secret))
            {
                service.Start(port, TimeSpan.FromDays(1));
                Console.WriteLine("FLICKR_SERVICE_URL=" + service.BaseUrl);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
