/*
 * Holds a login session's key, user id and expiry as plain strings with no checks. PlugIn reads
 * session_key from it for its API calls.
 */
namespace Facebook.auth
{
    public class getSession
    {
        private string _session_key;
        private string _uid;
        private string _expires;

        public getSession()
        { 
        }

        /// <summary>
        /// Sets the values through the properties below.
        /// </summary>
        public getSession(string session_key, string uid, string expires)
        {
            this.session_key = session_key;
            this.uid = uid;
            this.expires = expires;
        }
 
        public string session_key
        {
            get { return _session_key; }
            set { _session_key = value; }
        }
 
        public string uid
        {
            get { return _uid; }
            set { _uid = value; }
        }
 
        public string expires
        {
            get { return _expires; }
            set { _expires = value; }
        }
    }
}
