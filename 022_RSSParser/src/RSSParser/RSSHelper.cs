/*
 * Turns the parsed XNode tree of an RSS, Atom or RDF feed into plain dictionaries and helps
 * RSSParser build Photo objects from them. FindNodesWithName picks out channel or item nodes. The
 * Filter methods keep the first value of each scalar key and gather every image URL into a list.
 * Along the way they pull img src values out of embedded HTML and then strip the markup. Other
 * helpers resolve relative URLs against the feed address, build a WinForms tree for display, and
 * guess a document's encoding from its XML declaration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;

namespace RSSParser
{
    public static class RSSHelper
    {
        /// <summary>
        /// An absolute url is returned as is. A relative one such as img/a.png is resolved against
        /// baseURL, so it lands beside the feed file. A relative url with a null or empty base
        /// gives null.
        /// </summary>
        public static Uri TryCreateAbsoluteURI(string url, string baseURL)
        {
            Uri absoluteURI = null;
            
            if (Uri.TryCreate(url, UriKind.Absolute, out absoluteURI))
            {
                return absoluteURI;
            }
            else
            {
                if (baseURL == null || baseURL == string.Empty)
                {
                    return null;
                }

                // baseURL must itself parse as a URI; otherwise this constructor throws instead of
                // returning null.
                Uri baseURI = new Uri(baseURL);

                if (Uri.TryCreate(baseURI, url, out absoluteURI))
                {
                    return absoluteURI;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Needs well-formed XML: LoadXml throws XmlException on ordinary loose HTML. Returns every
        /// src attribute on any img element, in document order.
        /// </summary>
        public static List<string> ExtractImgSrcWithDoc(string html)
        {
            List<string> imgs = new List<string>();

            XmlDocument doc = new XmlDocument();
            // A null resolver stops the document from fetching external DTDs or entities while
            // loading.
            doc.XmlResolver = null;
            doc.LoadXml(html);

            XmlNodeList imgNodes = doc.SelectNodes("//img/@src");

            foreach (XmlNode imgNode in imgNodes)
            {
                imgs.Add(imgNode.InnerText);
            }

            return imgs;
        }

        public static List<string> ExtractImgSrc(string html)
        {
            List<string> imgs = new List<string>();

            // handle whitespaces
            html = Regex.Replace(html, "\r", string.Empty);
            // Without this, a URL broken across lines would be captured with the line break, since
            // the capture group accepts any character except quotes and spaces.
            html = Regex.Replace(html, "\n", string.Empty);

            // handle <img src="foo.png">
            string pattern = "<img[^>]*src[ ]*=['\" ]?([^'\" ]+)['\" ]+";

            // Case-insensitive. For <IMG alt=x src='pic.jpg' /> group 1 is pic.jpg. A closing
            // quote or space is required after the URL, so src=pic.jpg> with nothing in between
            // does not match.
            MatchCollection matches = Regex.Matches(html, pattern, RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                imgs.Add(match.Groups[1].Value);
            }

            return imgs;
        }
        
        /// <summary>
        /// Entities are decoded before tags are stripped, so &amp;lt;b&amp;gt;x becomes &lt;b&gt;x
        /// and then x. Example: a&amp;amp;b&lt;br&gt;c&lt;/p&gt; gives a&amp;b, a newline, c, and a
        /// newline.
        /// </summary>
        public static string RemoveHtmlTags(string html)
        {
            // handle &amp;, &quot;, &lt; and &gt;
            html = Regex.Replace(html, "\r", string.Empty);
            html = Regex.Replace(html, "\n", string.Empty);
            // &nbsp; is deleted rather than turned into a space, so words joined by it run
            // together.
            html = Regex.Replace(html, "&nbsp;", string.Empty);
            html = Regex.Replace(html, "&amp;", "&");
            html = Regex.Replace(html, "&quot;", "\"");
            html = Regex.Replace(html, "&lt;", "<");
            html = Regex.Replace(html, "&gt;", ">");

            // These replacements are case-sensitive and exact, so <BR> or <br/> is removed by the
            // tag strip below without leaving a newline.
            html = Regex.Replace(html, "<br>", Environment.NewLine);
            html = Regex.Replace(html, "</p>", Environment.NewLine);

            // remove HTML tags. <[^>]*>
            html = Regex.Replace(html, "<(.|\n)*?>", string.Empty);

            return html;
        }
        
        /// <summary>
        /// Pre-order and recursive. It tests the node itself first, then all its descendants, so
        /// nested matches are included and a root whose name matches is returned too.
        /// </summary>
        public static List<XNode> FindNodesWithName(XNode node, string name)
        {
            List<XNode> nodes = new List<XNode>();

            if (node.Name == name)
            {
                nodes.Add(node);
            }

            foreach (XNode subXNode in node.SubElements)
            {
                nodes.AddRange(FindNodesWithName(subXNode, name));
            }

            return nodes;
        }

        /// <summary>
        /// Reads only the direct children of an RDF channel. Names arrive lowercased with their
        /// prefix, hence dc:date.
        /// </summary>
        public static Dictionary<string, string> FilterRDFChannelInfo(XNode channelNode)
        {
            Dictionary<string, string> channelInfo = new Dictionary<string, string>();

            foreach (XNode subNode in channelNode.SubElements)
            {
                // Only url children of image count, and only the first one across all image
                // elements is kept.
                if (subNode.Name == "image")
                {
                    foreach (XNode imageSubNode in subNode.SubElements)
                    {
                        if (imageSubNode.Name == "url")
                        {
                            if (!channelInfo.ContainsKey("image"))
                            {
                                channelInfo.Add("image", imageSubNode.Value);
                            }
                        }
                    }
                }
                else if (subNode.Name == "title")
                {
                    if (!channelInfo.ContainsKey("title"))
                    {
                        channelInfo.Add("title", subNode.Value);
                    }
                }
                else if (subNode.Name == "dc:date")
                {
                    if (!channelInfo.ContainsKey("dc:date"))
                    {
                        channelInfo.Add("dc:date", subNode.Value);
                    }
                }
                else if (subNode.Name == "link")
                {
                    if (!channelInfo.ContainsKey("link"))
                    {
                        channelInfo.Add("link", subNode.Value);
                    }
                }
            }

            return channelInfo;
        }

        /// <summary>
        /// Returns title, description, content:encoded, link and dc:date when present. The image
        /// key always holds a list of every image URL found in the item.
        /// </summary>
        public static Dictionary<string, object> FilterRDFItemInfo(XNode itemNode)
        {
            Dictionary<string, object> itemInfo = new Dictionary<string, object>();

            List<string> images = new List<string>();
            // Added before the loop so the key exists even for an item with no images;
            // GetItemsInfo casts it without checking.
            itemInfo.Add("image", images);

            foreach (XNode subNode in itemNode.SubElements)
            {
                if (subNode.Name == "title")
                {
                    if (!itemInfo.ContainsKey("title"))
                    {
                        itemInfo.Add("title", subNode.Value);
                    }
                }
                else if (subNode.Name == "description")
                {
                    string description = subNode.Value;

                    // Image URLs must be taken from the raw HTML here, because RemoveHtmlTags on
                    // the next line deletes the img tags.
                    List<string> imgsInDesc = RSSHelper.ExtractImgSrc(description);
                    description = RSSHelper.RemoveHtmlTags(description);
                    description = description.Trim();

                    if (!itemInfo.ContainsKey("description"))
                    {
                        itemInfo.Add("description", description);
                    }

                    // Images from every description element are kept, even though only the first
                    // description's text is stored.
                    images.AddRange(imgsInDesc);
                }
                else if (subNode.Name == "content:encoded")
                {
                    string content = subNode.Value;

                    List<string> imgsInContent = RSSHelper.ExtractImgSrc(content);
                    content = RSSHelper.RemoveHtmlTags(content);
                    content = content.Trim();

                    if (!itemInfo.ContainsKey("content:encoded"))
                    {
                        itemInfo.Add("content:encoded", content);
                    }

                    images.AddRange(imgsInContent);
                }
                else if (subNode.Name == "link")
                {
                    if (!itemInfo.ContainsKey("link"))
                    {
                        itemInfo.Add("link", subNode.Value);
                    }
                }
                else if (subNode.Name == "image")
                {
                    // Unlike the channel filter, every url under every image element is added.
                    foreach (XNode imageSubNode in subNode.SubElements)
                    {
                        if (imageSubNode.Name == "url")
                        {
                            images.Add(imageSubNode.Value);
                        }
                    }
                }
                else if (subNode.Name == "dc:date")
                {
                    if (!itemInfo.ContainsKey("dc:date"))
                    {
                        itemInfo.Add("dc:date", subNode.Value);
                    }
                }
            }

            return itemInfo;
        }

        /// <summary>
        /// Handles the feed element of Atom. Icon, logo, title, subtitle, updated, modified and
        /// link are each kept at their first occurrence.
        /// </summary>
        public static Dictionary<string, string> FilterAtomFeedInfo(XNode feedNode)
        {
            Dictionary<string, string> feedInfo = new Dictionary<string, string>();

            foreach (XNode subNode in feedNode.SubElements)
            {
                if (subNode.Name == "icon")
                {
                    if (!feedInfo.ContainsKey("icon"))
                    {
                        feedInfo.Add("icon", subNode.Value);
                    }
                }
                else if (subNode.Name == "logo")
                {
                    if (!feedInfo.ContainsKey("logo"))
                    {
                        feedInfo.Add("logo", subNode.Value);
                    }
                }
                else if (subNode.Name == "title")
                {
                    if (!feedInfo.ContainsKey("title"))
                    {
                        feedInfo.Add("title", subNode.Value);
                    }
                }
                else if (subNode.Name == "subtitle")
                {
                    if (!feedInfo.ContainsKey("subtitle"))
                    {
                        feedInfo.Add("subtitle", subNode.Value);
                    }
                }
                else if (subNode.Name == "updated")
                {
                    if (!feedInfo.ContainsKey("updated"))
                    {
                        feedInfo.Add("updated", subNode.Value);
                    }
                }
                else if (subNode.Name == "modified")
                {
                    if (!feedInfo.ContainsKey("modified"))
                    {
                        feedInfo.Add("modified", subNode.Value);
                    }
                }
                else if (subNode.Name == "link")
                {
                    // A link with rel is used only when rel is alternate in any case; rel=self and
                    // others are skipped. A link without rel is treated as alternate. Example:
                    // rel=self href=a, then href=b, gives b.
                    if (subNode.Attributes.ContainsKey("rel"))
                    {
                        if (subNode.Attributes["rel"].ToLower() == "alternate")
                        {
                            if (!feedInfo.ContainsKey("link"))
                            {
                                // Assumes href is present: a link without it makes the dictionary
                                // indexer throw KeyNotFoundException.
                                feedInfo.Add("link", subNode.Attributes["href"]);
                            }
                        }
                    }
                    else
                    {
                        if (!feedInfo.ContainsKey("link"))
                        {
                            feedInfo.Add("link", subNode.Attributes["href"]);
                        }
                    }
                }
            }

            return feedInfo;
        }

        /// <summary>
        /// Atom counterpart of the item filters. It covers title, content, summary, link and
        /// updated. Images from both content and summary HTML go into the image list.
        /// </summary>
        public static Dictionary<string, object> FilterAtomEntryInfo(XNode entryNode)
        {
            Dictionary<string, object> entryInfo = new Dictionary<string, object>();

            List<string> images = new List<string>();
            entryInfo.Add("image", images);

            foreach (XNode subNode in entryNode.SubElements)
            {
                if (subNode.Name == "title")
                {
                    if (!entryInfo.ContainsKey("title"))
                    {
                        entryInfo.Add("title", subNode.Value);
                    }
                }
                else if (subNode.Name == "content")
                {
                    string content = subNode.Value;

                    List<string> imgsInContent = RSSHelper.ExtractImgSrc(content);
                    content = RSSHelper.RemoveHtmlTags(content);
                    content = content.Trim();

                    if (!entryInfo.ContainsKey("content"))
                    {
                        entryInfo.Add("content", content);
                    }

                    images.AddRange(imgsInContent);
                }
                else if (subNode.Name == "summary")
                {
                    string summary = subNode.Value;

                    List<string> imgsInSummary = RSSHelper.ExtractImgSrc(summary);
                    summary = RSSHelper.RemoveHtmlTags(summary);
                    summary = summary.Trim();

                    if (!entryInfo.ContainsKey("summary"))
                    {
                        entryInfo.Add("summary", summary);
                    }

                    images.AddRange(imgsInSummary);
                }
                else if (subNode.Name == "link")
                {
                    // Same link rule as for the feed: alternate or no rel is accepted, and the
                    // first accepted href wins.
                    if (subNode.Attributes.ContainsKey("rel"))
                    {
                        if (subNode.Attributes["rel"].ToLower() == "alternate")
                        {
                            if (!entryInfo.ContainsKey("link"))
                            {
                                entryInfo.Add("link", subNode.Attributes["href"]);
                            }
                        }
                    }
                    else
                    {
                        if (!entryInfo.ContainsKey("link"))
                        {
                            entryInfo.Add("link", subNode.Attributes["href"]);
                        }
                    }
                }
                else if (subNode.Name == "updated")
                {
                    if (!entryInfo.ContainsKey("updated"))
                    {
                        entryInfo.Add("updated", subNode.Value);
                    }
                }
            }

            return entryInfo;
        }

        /// <summary>
        /// As for the other keys, the first image/url wins. Keys are lowercase because
        /// XMLParser lowercases names, so pubDate arrives as "pubdate".
        /// </summary>
        public static Dictionary<string, string> FilterRSSChannelInfo(XNode channelNode)
        {
            Dictionary<string, string> channelInfo = new Dictionary<string, string>();

            foreach (XNode subNode in channelNode.SubElements)
            {
                if (subNode.Name == "image")
                {
                    foreach (XNode imageSubNode in subNode.SubElements)
                    {
                        if (imageSubNode.Name == "url" && !channelInfo.ContainsKey("image"))
                        {
                            channelInfo.Add("image", imageSubNode.Value);
                        }
                    }
                }
                else if (subNode.Name == "title")
                {
                    if (!channelInfo.ContainsKey("title"))
                    {
                        channelInfo.Add("title", subNode.Value);
                    }
                }
                else if (subNode.Name == "pubdate")
                {
                    if (!channelInfo.ContainsKey("pubdate"))
                    {
                        channelInfo.Add("pubdate", subNode.Value);
                    }
                }
                else if (subNode.Name == "lastbuilddate")
                {
                    if (!channelInfo.ContainsKey("lastbuilddate"))
                    {
                        channelInfo.Add("lastbuilddate", subNode.Value);
                    }
                }
                else if (subNode.Name == "link")
                {
                    if (!channelInfo.ContainsKey("link"))
                    {
                        channelInfo.Add("link", subNode.Value);
                    }
                }
            }

            return channelInfo;
        }

        /// <summary>
        /// Covers RSS 2.0 items. Besides img tags in description and content:encoded, images come
        /// from image/url children, image enclosures and media:content elements. Date keys are
        /// lowercase because element names were lowercased by the parser.
        /// </summary>
        public static Dictionary<string, object> FilterRSSItemInfo(XNode itemNode)
        {
            Dictionary<string, object> itemInfo = new Dictionary<string, object>();

            List<string> images = new List<string>();
            itemInfo.Add("image", images);

            foreach (XNode subNode in itemNode.SubElements)
            {
                if (subNode.Name == "title")
                {
                    if (!itemInfo.ContainsKey("title"))
                    {
                        itemInfo.Add("title", subNode.Value);
                    }
                }
                else if (subNode.Name == "description")
                {
                    string description = subNode.Value;

                    List<string> imgsInDesc = RSSHelper.ExtractImgSrc(description);
                    description = RSSHelper.RemoveHtmlTags(description);
                    description = description.Trim();

                    if (!itemInfo.ContainsKey("description"))
                    {
                        itemInfo.Add("description", description);
                    }

                    images.AddRange(imgsInDesc);
                }
                else if (subNode.Name == "content:encoded")
                {
                    string content = subNode.Value;

                    List<string> imgsInContent = RSSHelper.ExtractImgSrc(content);
                    content = RSSHelper.RemoveHtmlTags(content);
                    content = content.Trim();

                    if (!itemInfo.ContainsKey("content:encoded"))
                    {
                        itemInfo.Add("content:encoded", content);
                    }

                    images.AddRange(imgsInContent);
                }
                else if (subNode.Name == "link")
                {
                    if (!itemInfo.ContainsKey("link"))
                    {
                        itemInfo.Add("link", subNode.Value);
                    }
                }
                else if (subNode.Name == "image")
                {
                    foreach (XNode imageSubNode in subNode.SubElements)
                    {
                        if (imageSubNode.Name == "url")
                        {
                            images.Add(imageSubNode.Value);
                        }
                    }
                }
                else if (subNode.Name == "pubdate")
                {
                    if (!itemInfo.ContainsKey("pubdate"))
                    {
                        itemInfo.Add("pubdate", subNode.Value);
                    }
                }
                else if (subNode.Name == "lastbuilddate")
                {
                    if (!itemInfo.ContainsKey("lastbuilddate"))
                    {
                        itemInfo.Add("lastbuilddate", subNode.Value);
                    }
                }
                else if (subNode.Name == "enclosure")
                {
                    // Contains is a substring test, so types such as image/jpeg or image/png
                    // qualify.
                    if (subNode.Attributes.ContainsKey("type") && subNode.Attributes["type"].Contains("image"))
                    {
                        if (subNode.Attributes.ContainsKey("url"))
                        {
                            images.Add(subNode.Attributes["url"]);
                        }
                    }
                }
                else if (subNode.Name == "media:content")
                {
                    // Here medium must equal image exactly, with case respected.
                    if (subNode.Attributes.ContainsKey("medium") && subNode.Attributes["medium"] == "image")
                    {
                        if (subNode.Attributes.ContainsKey("url"))
                        {
                            images.Add(subNode.Attributes["url"]);
                        }
                    }
                }
            }

            return itemInfo;
        }

        /// <summary>
        /// Builds a label for each XNode and recurses into every child. The tree depth therefore
        /// matches the XML depth.
        /// </summary>
        public static TreeNode RSSNode2TreeNode(XNode node)
        {
            if (node.SubElements.Count <= 0)
            {
                string nodeInfo = "<" + node.Name;

                foreach (KeyValuePair<string,string> entry in node.Attributes)
                {
                    // Each attribute is followed by a comma, the last included. A node link with
                    // rel=alternate and no value is labelled <link rel='alternate',></link>.
                    nodeInfo += " " + entry.Key + "='" + entry.Value + "',";
                }

                nodeInfo += ">" + node.Value + "</" + node.Name + ">";

                return new TreeNode(nodeInfo);
            }
            else
            {
                string nodeInfo = "<" + node.Name;

                foreach (KeyValuePair<string, string> entry in node.Attributes)
                {
                    nodeInfo += " " + entry.Key + "='" + entry.Value + "',";
                }

                nodeInfo += ">" + node.Value + "</" + node.Name + ">";

                // Children keep the order of SubElements.
                TreeNode[] subTreeNodes = new TreeNode[node.SubElements.Count];
                for (int i = 0; i < node.SubElements.Count; i++)
                {
                    subTreeNodes[i] = RSSHelper.RSSNode2TreeNode(node.SubElements[i]);
                }

                
                return new TreeNode(nodeInfo, subTreeNodes);
            }
        }

        /// <summary>
        /// Needs a seekable stream: it reads ahead and then resets Position. Only the first read,
        /// at most 1024 bytes, is inspected, and that is where an XML declaration sits.
        /// </summary>
        public static Encoding GuessEncoding(Stream input)
        {
            long position = input.Position;
            using (MemoryStream s = new MemoryStream())
            {
                byte[] buffer = new byte[1024];
                int length = input.Read(buffer, 0, buffer.Length);
                s.Write(buffer, 0, length);
                s.Position = 0;
                // The bytes are decoded with StreamReader's default UTF-8, which is enough to read
                // the ASCII declaration.
                using (StreamReader r = new StreamReader(s))
                {
                    string str = r.ReadToEnd();
                    // Rewinds so the caller's parser starts from the same byte this method started
                    // at.
                    input.Position = position;
                    return GuessEncoding(str);
                }
            }
        }

        /// <summary>
        /// Returns the encoding named by the first match, or UTF-8 when there is none. For
        /// encoding="utf-8" group 1 is utf-8. An unknown name makes Encoding.GetEncoding throw
        /// rather than fall back.
        /// </summary>
        public static Encoding GuessEncoding(string input)
        {
            // <?xml version="1.0" encoding="gb2312" ?>메메<?xml version="1.0" encoding="UTF‍8" standalone="yes" ?>
            string pattern = "<?xml[^?]*encoding[ ]*=['\" ]?([^'\" ]+)['\" ]+";
            MatchCollection matches = Regex.Matches(input, pattern, RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                // Returns inside the loop, so only the first match counts.
                return Encoding.GetEncoding(match.Groups[1].Value);
            }

            return Encoding.UTF8;
        }
    }
}
