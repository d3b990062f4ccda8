/*
 * Turns the text of REST replies into values. Root parses the text and rejects empty input,
 * malformed XML and error replies. RootText, Child and GetFriendList read that root directly, and
 * Read hands the text to XmlSerializer for the mapped list types. Parse and mapping failures
 * become empty text, an empty session or null instead of an exception, so callers test the result
 * rather than catch.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Facebook.Album;
using Facebook.User;
namespace Facebook
{
    /// <summary>
    /// Reads the REST replies (namespace http://api.facebook.com/1.0/). A missing reply or an
    /// error_response gives empty text, an empty session or a null list.
    /// </summary>
    internal static class XMLHelper
    {
        private const string Namespace = "http://api.facebook.com/1.0/";

        private static XmlElement Root(string xml)
        {
            if (string.IsNullOrEmpty(xml)) return null;
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return null;
            }
            // An error_response root counts as no reply; for example, an error answer to the
            // friends call gives null, not an empty list.
            return doc.DocumentElement.LocalName == "error_response" ? null : doc.DocumentElement;
        }

        private static string RootText(string xml)
        {
            XmlElement root = Root(xml);
            // Trim drops whitespace around the root text, so an indented reply still yields
            // exactly "1" or "0" for IsInfiniteSession.
            return root == null ? string.Empty : root.InnerText.Trim();
        }

        private static T Read<T>(string xml) where T : class
        {
            // This parse only screens out error replies and bad XML; the serializer then reads the
            // same text again from the start.
            if (Root(xml) == null) return null;
            try
            {
                // A root whose name or namespace does not match T's XmlRoot makes Deserialize
                // throw InvalidOperationException, which the catch below turns into null.
                return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        internal static string GetAuthToken(string xml)
        {
            return RootText(xml);
        }

        internal static auth.getSession GetSession(string xml)
        {
            XmlElement root = Root(xml);
            // With no usable reply, the session has all three fields empty rather than being null,
            // so callers must check the key's text.
            if (root == null) return new auth.getSession(string.Empty, string.Empty, string.Empty);
            return new auth.getSession(Child(root, "session_key"), Child(root, "uid"), Child(root, "expires"));
        }

        private static string Child(XmlElement parent, string name)
        {
            // The indexer matches both the local name and the namespace, so a child outside the
            // REST namespace reads as missing and gives empty text.
            XmlElement child = parent[name, Namespace];
            return child == null ? string.Empty : child.InnerText;
        }

        internal static string GetLoggedUid(string xml)
        {
            return RootText(xml);
        }

        /// <summary>
        /// The friends' uids as strings.
        /// </summary>
        internal static ArrayList GetFriendList(string xml)
        {
            XmlElement root = Root(xml);
            if (root == null) return null;
            ArrayList friends = new ArrayList();
            // GetElementsByTagName searches all descendants, not only direct children, so a uid
            // element at any depth is taken.
            foreach (XmlNode uid in root.GetElementsByTagName("uid", Namespace))
            {
                friends.Add(uid.InnerText);
            }
            return friends;
        }

        internal static UserList GetInfo(string xml)
        {
            return Read<UserList>(xml);
        }

        internal static AlbumList GetAlbumList(string xml)
        {
            return Read<AlbumList>(xml);
        }

        internal static Photo.PhotoList GetPhotoList(string xml)
        {
            return Read<Photo.PhotoList>(xml);
        }

        /// <summary>
        /// "1" when the permission asked for is granted, "0" when not; empty without an answer.
        /// </summary>
        internal static string IsInfiniteSession(string xml)
        {
            return RootText(xml);
        }
    }
}
