/*
 * Reads a users_getInfo_response XML document into an array of user entries, each holding uid and
 * name as plain strings. Each user element directly under the root becomes one entry.
 */
using System;
using System.Xml.Serialization;
namespace Facebook.User
{
    [XmlRoot("users_getInfo_response", Namespace = "http://api.facebook.com/1.0/")]
    public class UserList
    {
        [XmlElement("user")]
        public user[] users;

        [Serializable]
        public class user
        {
            private string _uid;
            private string _name;

            [XmlElement("uid")]
            public string uid
            {
                get { return _uid; }
                set { _uid = value; }
            }

            [XmlElement("name")]
            public string name
            {
                get { return _name; }
                set { _name = value; }
            }
        }
    }
}
