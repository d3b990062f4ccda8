// Stand-in for Facebook's web service, run on its own: FacebookService.exe FOLDER [PORT [SIGNED_IN_USER]].
using System;

namespace FacebookService
{
    public static class Program
    {
        /// <summary>
        /// Serves FOLDER (one subfolder per user, one subfolder of it per album, friends.txt per
        /// user) on 127.0.0.1 until Enter is pressed (at most a day); the sign-in page approves for
        /// SIGNED_IN_USER. Point 012_Facebook at it with FACEBOOK_SERVICE_URL. The key and secret
        /// are the ones 012_Facebook carries.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FacebookService.exe FOLDER [PORT [SIGNED_IN_USER]]");
                return 2;
            }
            using (FacebookWebService service = new FacebookWebService(args[0], "YOUR_API_KEY", "YOUR_SECRET"))
            {
                service.SignedInUser = args.Length > 2 ? args[2] : null;
                service.Start(args.Length > 1 ? int.Parse(args[1]) : 0, TimeSpan.FromDays(1));
                Console.WriteLine("FACEBOOK_SERVICE_URL=" + service.BaseUrl);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
