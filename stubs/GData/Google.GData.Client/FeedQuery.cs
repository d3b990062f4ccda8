// Stand-in for the Google.GData.Client library (FeedQuery and the Atom text and link values): only the members 020_PicasaPlugin uses.
using System;
using System.Collections.Generic;

namespace Google.GData.Client
{
    /// <summary>
    /// A feed address and its query parameters.
    /// </summary>
    public class FeedQuery
    {
        private string baseUri;
        private string query;
        private int numberToRetrieve;
        private int startIndex;
        private string extraParameters;

        public FeedQuery() { }
        public FeedQuery(string baseUri) { this.baseUri = baseUri; }

        /// <summary>
        /// Full-text search words (q).
        /// </summary>
        public string Query { get { return query; } set { query = value; } }
        /// <summary>
        /// At most this many entries (max-results); 0 leaves it to the service.
        /// </summary>
        public int NumberToRetrieve { get { return numberToRetrieve; } set { numberToRetrieve = value; } }
        /// <summary>
        /// The 1-based index of the first entry (start-index); 0 leaves it to the service.
        /// </summary>
        public int StartIndex { get { return startIndex; } set { startIndex = value; } }
        /// <summary>
        /// More name=value pairs, joined with '&amp;', added as they are.
        /// </summary>
        public string ExtraParameters { get { return extraParameters; } set { extraParameters = value; } }

        /// <summary>
        /// The feed address with the query's parameters. Setting it gives the feed address.
        /// </summary>
        public Uri Uri
        {
            get
            {
                List<string> parameters = new List<string>();
                AddParameters(parameters);
                if (!string.IsNullOrEmpty(query)) parameters.Add("q=" + Uri.EscapeDataString(query));
                if (numberToRetrieve > 0) parameters.Add("max-results=" + numberToRetrieve);
                if (startIndex > 0) parameters.Add("start-index=" + startIndex);
                if (!string.IsNullOrEmpty(extraParameters)) parameters.Add(extraParameters);
                if (parameters.Count == 0) return new Uri(baseUri);
                return new Uri(baseUri + (baseUri.Contains("?") ? "&" : "?") + string.Join("&", parameters.ToArray()));
            }
            set { baseUri = value == null ? null : value.AbsoluteUri; }
        }

        /// <summary>
        /// Parameters a kind of query adds before the common ones.
        /// </summary>
        protected virtual void AddParameters(List<string> parameters) { }
    }

    public class AtomTextConstruct
    {
        private string text = string.Empty;
        public string Text { get { return text; } set { text = value ?? string.Empty; } }
    }

    public class AtomUri
    {
        private string content;
        public AtomUri(string content) { this.content = content; }
        public string Content { get { return content; } }
    }
}
