/*
 * Holds a feed as a small tree of XNode elements, each with a lowercased name, a text value,
 * attributes and child elements. The Parse overloads funnel into one another: a string is encoded
 * into a MemoryStream with a guessed or given encoding, a stream is wrapped in a StreamReader and
 * an XmlTextReader, and the last overload builds the tree. That one keeps open elements on a stack
 * and attaches each finished element to its parent. Any exception during reading gives null
 * instead of a partial tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace RSSParser
{
    /// <summary>
    /// Plain tree node: Name and attribute keys are lowercase, and Value holds the last text or
    /// CDATA read directly inside the element.
    /// </summary>
    public class XNode
    {
        // xml handled as nodes and values
        public string Name = string.Empty;
        public string Value = string.Empty;
        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public List<XNode> SubElements = new List<XNode>();
    }

    public static class XMLParser
    {
        public static XNode Parse(string input)
        {
            return XMLParser.Parse(input, RSSHelper.GuessEncoding(input));
        }

        /// <summary>
        /// Re-encodes the string with enc and rewinds the stream, so the reader below decodes it
        /// with the same encoding.
        /// </summary>
        public static XNode Parse(string input, Encoding enc)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (StreamWriter writer = new StreamWriter(stream, enc))
                {
                    writer.Write(input);
                    writer.Flush();
                    stream.Position = 0;
                    return XMLParser.Parse(stream);
                }
            }
        }

        public static XNode Parse(Stream input)
        {
            return XMLParser.Parse(input, RSSHelper.GuessEncoding(input));
        }

        public static XNode Parse(Stream input, Encoding enc)
        {
            using (XmlTextReader reader = new XmlTextReader(new StreamReader(input, enc)))
            {
                // Whitespace-only text is not reported, so indentation cannot overwrite an
                // element's Value.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                return XMLParser.Parse(reader);
            }
        }

        public static XNode Parse(XmlTextReader reader)
        {
            Stack<XNode> nodeStack = new Stack<XNode>();
            XNode root = null;

            // A null resolver stops the reader from fetching external DTDs or entities.
            reader.XmlResolver = null;

            try
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                            XNode node = new XNode();
                            // Names are lowercased here, which is why every filter compares
                            // against lowercase names such as pubdate and dc:date.
                            node.Name = reader.Name.ToLower();
                            while (reader.MoveToNextAttribute())
                            {
                                // If two attributes differ only in case, the first one is kept.
                                if (!node.Attributes.ContainsKey(reader.Name.ToLower()))
                                {
                                    node.Attributes.Add(reader.Name.ToLower(), reader.Value);
                                }
                            }
                            // Returns the reader from the last attribute to the element, so
                            // IsEmptyElement below describes the element.
                            reader.MoveToElement();

                            // The first element read becomes the root; it is never attached to a
                            // parent.
                            if (nodeStack.Count == 0)
                            {
                                root = node;
                            }

                            // A self-closing element gets no EndElement, so it is attached to its
                            // parent now instead of being pushed.
                            if (reader.IsEmptyElement)
                            {
                                if (nodeStack.Count > 0)
                                {
                                    nodeStack.Peek().SubElements.Add(node);
                                }
                            }
                            else
                            {
                                nodeStack.Push(node);
                            }
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                            // Each text segment replaces the previous one, so for a<b/>c the
                            // element's Value ends as c.
                            nodeStack.Peek().Value = reader.Value;
                            break;
                        case XmlNodeType.EndElement:
                            // The element is complete once its end tag is read, so only then is it
                            // attached to its parent.
                            XNode finishedNode = nodeStack.Pop();

                            if (nodeStack.Count > 0)
                            {
                                nodeStack.Peek().SubElements.Add(finishedNode);
                            }
                            break;
                        case XmlNodeType.Attribute:
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Malformed XML, or text outside any element (Peek on an empty stack), ends here
                // and gives null.
                root = null;
            }
            
            return root;
        }
    }
}
