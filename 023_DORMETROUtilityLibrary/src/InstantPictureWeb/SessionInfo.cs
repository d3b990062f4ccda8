/*
 * Keeps one process-wide login session for the picture server, reached through CurrentSession.
 * Login sends uid and password as query parameters, parses the XML reply and stores the returned
 * session id. IsSessionAlive asks the server whether that id is still valid. Both requests are
 * synchronous, and other classes read SessionID and Uid when building upload bodies and photo
 * URIs.
 */
using System;
using System.Xml;

namespace DORMETRO.UtilityLibrary.InstantPictureWeb
{
    public class SessionInfo
    {
        /// <summary>
        /// Every URL is ServerIP with a path appended directly, so ServerIP needs a trailing slash.
        /// </summary>
        private String loginUrl { get { return SessionInfo.ServerIP + "_rest?action=user.login"; } }
        private String verifyUrl { get { return SessionInfo.ServerIP + "_rest?action=session.verify"; } }

        private String uid = String.Empty;
        private String password = String.Empty;
        private String sessionID = String.Empty;

        private static SessionInfo staticSessionInstance;
        private FileDownloader xmlDownloader;

        // The server address: appSettings "InstantPictureWebServer", else the office server.
        public static String ServerIP = System.Configuration.ConfigurationManager.AppSettings["InstantPictureWebServer"] ?? "http://192.168.7.11/";

        public bool Login()
        {
            int _responseCode = -1;
            String _responseMsg = String.Empty;

            // EscapeDataString keeps characters such as & or = in a uid or password from splitting
            // the query string.
            XmlTextReader reader = new XmlTextReader(new Uri(loginUrl + "&uid=" + Uri.EscapeDataString(uid) + "&password=" + Uri.EscapeDataString(password)).ToString());
            reader.XmlResolver = null;
            reader.Read();

            XmlDocument doc = new XmlDocument();
            // Request failures and malformed XML surface as exceptions from the reader or Load
            // instead of a false result.
            doc.Load(reader);
            // Closing the reader hands the connection back; open ones block later requests to the server.
            reader.Close();

            XmlElement responseElm = doc.DocumentElement;
            if (responseElm.Name.ToLower() != "response")
            {
                return false;
            }

            foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
            {
                switch (attr.Name.ToLower())
                {
                    case "code":
                        _responseCode = int.Parse(attr.Value);
                        break;
                    case "msg":
                        _responseMsg = attr.Value;
                        break;
                }
            }

            // A reply with no code attribute leaves -1 here and counts as failure. Only code 0
            // succeeds, and sessionID is left unchanged on failure.
            if (_responseCode != 0)
            {
                return false;
            }

            // If the reply has code 0 but no session element, Login still returns true and keeps
            // the previous sessionID.
            foreach (XmlNode node in responseElm.ChildNodes)
            {
                if (node.Name.ToLower() == "session")
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        switch (attr.Name.ToLower())
                        {
                            case "id":
                                sessionID = attr.Value;
                                break;
                        }
                    }
                }
            }
            return true;
        }

        public static SessionInfo CurrentSession
        {
            get
            {
                // Created on first access and reused for the rest of the process.
                if (staticSessionInstance == null)
                {
                    // 初始化
                    staticSessionInstance = new SessionInfo();
                }
                return staticSessionInstance;
            }
        }

        /// <summary>
        /// Private, so CurrentSession is the only way to obtain an instance.
        /// </summary>
        private SessionInfo()
        {
            xmlDownloader = new FileDownloader();
        }

        public bool IsSessionAlive
        {
            get
            {
                int _responseCode = -1;
                String _responseMsg = String.Empty;

                // Sends the stored sessionID as it is; before a successful Login it is empty.
                XmlTextReader reader = new XmlTextReader(new Uri(verifyUrl + "&sid=" + sessionID).ToString());
                reader.XmlResolver = null;
                reader.Read();

                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                // Closing the reader hands the connection back; open ones block later requests to the server.
                reader.Close();

                XmlElement responseElm = doc.DocumentElement;
                if (responseElm.Name.ToLower() != "response")
                {
                    return false;
                }

                foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
                {
                    switch (attr.Name.ToLower())
                    {
                        case "code":
                            _responseCode = int.Parse(attr.Value);
                            break;
                        case "msg":
                            _responseMsg = attr.Value;
                            break;
                    }
                }

                // Code 0 means alive. A missing code leaves -1 and yields false.
                if (_responseCode != 0)
                {
                    return false;
                }

                return true;
            }
        }

        public String Uid
        {
            set
            {
                uid = value;
            }
            get
            {
                return uid;
            }
        }

        public String Password
        {
            set
            {
                password = value;
            }
            get
            {
                return password;
            }
        }

        /// <summary>
        /// Read-only outside this class; only Login changes it.
        /// </summary>
        public String SessionID
        {
            get
            {
                return sessionID;
            }
        }
    }
}
