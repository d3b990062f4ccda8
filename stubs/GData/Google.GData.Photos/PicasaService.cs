// Stand-in for the Google.GData.Photos library (PicasaService and its queries): only the members 020_PicasaPlugin calls.
using System;
using System.Collections.Generic;
using System.IO;
using Google.GData.Client;

namespace Google.GData.Photos
{
    /// <summary>
    /// The Picasa Web Albums data service ("lh2").
    /// </summary>
    public class PicasaService : Service
    {
        public PicasaService(string applicationName) : base("lh2", applicationName) { }

        public PicasaFeed Query(PicasaQuery query)
        {
            using (Stream body = Query(query.Uri)) return new PicasaFeed(body);
        }
    }

    public class PicasaQuery : FeedQuery
    {
        private const string UserFeed = "http://picasaweb.google.com/data/feed/api/user/";

        public PicasaQuery() { }
        public PicasaQuery(string queryUri) : base(queryUri) { }

        /// <summary>
        /// The feed of a user's albums.
        /// </summary>
        public static string CreatePicasaUri(string user)
        {
            return UserFeed + user;
        }

        /// <summary>
        /// The feed of one album of a user.
        /// </summary>
        public static string CreatePicasaUri(string user, string albumId)
        {
            return UserFeed + user + "/albumid/" + albumId;
        }

        /// <summary>
        /// The kind of entries asked for (album, photo), or null.
        /// </summary>
        protected virtual string Kind { get { return null; } }

        protected override void AddParameters(List<string> parameters)
        {
            if (Kind != null) parameters.Add("kind=" + Kind);
        }
    }

    public class AlbumQuery : PicasaQuery
    {
        public AlbumQuery() { }
        protected override string Kind { get { return "album"; } }
    }

    public class PhotoQuery : PicasaQuery
    {
        public PhotoQuery() { }
        public PhotoQuery(string queryUri) : base(queryUri) { }
        protected override string Kind { get { return "photo"; } }
    }
}
