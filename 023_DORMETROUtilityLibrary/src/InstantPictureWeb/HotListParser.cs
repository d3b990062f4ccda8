/*
 * Downloads the server's hot-photo list as XML and turns each photo element into a PhotoInfo with
 * public image and thumbnail URIs. Parse reads the root response element's code and msg, the
 * photos element's count, and each photo's id, view_count and title. Element and attribute names
 * are matched case-insensitively, and the results land in the ListParser fields.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DORMETRO.UtilityLibrary.InstantPictureWeb
{
    public class HotListParser : ListParser
    {
        // property
        protected String listUrl = SessionInfo.ServerIP + "_gallery/rest.php?action=photo.getHotList";
        /// <summary>
        /// The URL prefixes are fixed when the parser is constructed, from ServerIP at that time.
        /// </summary>
        protected String fileUrlPrefix = SessionInfo.ServerIP + "_hot/";
        protected String imageUriSuffix = "@/";

        public HotListParser()
            : base()
        {
        }

        public override void Parse()
        {
            // Only the list is reset. responseCode, responseMsg and photoCounts keep earlier
            // values unless this response sets them again.
            photos = new List<PhotoInfo>();

            System.Xml.XmlTextReader reader = new XmlTextReader(listUrl);
            // With no resolver, references to external DTDs or entities in the response are not
            // fetched.
            reader.XmlResolver = null;
            reader.Read();

            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            // Closing the reader hands the connection back; open ones block later requests to the server.
            reader.Close();

            XmlElement responseElm = doc.DocumentElement;
            // A root other than response ends Parse with an empty Photos list.
            if (responseElm.Name.ToLower() != "response")
            {
                return;
            }

            foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
            {
                switch (attr.Name.ToLower())
                {
                    case "code":
                        // int.Parse throws FormatException on a non-numeric value, leaving Parse
                        // unfinished.
                        responseCode = int.Parse(attr.Value);
                        break;
                    case "msg":
                        responseMsg = attr.Value;
                        break;
                }
            }

            foreach (XmlNode node in responseElm.ChildNodes)
            {
                if (node.Name.ToLower() == "photos")
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        switch (attr.Name.ToLower())
                        {
                            case "count":
                                // PhotoCounts comes from the server's count attribute, not from
                                // the number of photo elements, so the two can differ.
                                photoCounts = int.Parse(attr.Value);
                                break;
                        }
                    }
                    foreach (XmlNode photoNode in node.ChildNodes)
                    {
                        if (photoNode.Name.ToLower() == "photo")
                        {
                            PhotoInfo photo = new PhotoInfo();

                            foreach (XmlAttribute attr in photoNode.Attributes)
                            {
                                switch (attr.Name.ToLower())
                                {
                                    case "id":
                                        photo.id = attr.Value;
                                        break;
                                    case "view_count":
                                        photo.viewCount = int.Parse(attr.Value);
                                        break;
                                    case "title":
                                        photo.title = attr.Value;
                                        break;
                                }
                            }

                            // Cleared so the PhotoInfo getters add no session id to these public
                            // URIs.
                            photo.AuthenticateRequired = false;

                            photo.ImageUri = new Uri(fileUrlPrefix + photo.id + imageUriSuffix);
                            // For id 42 the thumbnail becomes ServerIP + "_hot/42@192/", while
                            // ImageUri above uses the "@/" suffix instead.
                            photo.ThumbnailUri = new Uri(fileUrlPrefix + photo.id + "@192/");

                            photos.Add(photo);
                        }
                    }
                }
            }
        }
    }
}
