/*
 * Builds and parses the XML messages for a photo frame: playlists, channels, albums, photos,
 * general settings, device and card. Each message sits under a PFP root, either as a Response, as
 * a Command, or as a bare list. Callers fill the public flag, id and info fields, then call a Set
 * method. It builds an XmlDocument, writes it to the matching file name when one is set, stores
 * its text in the matching string field, and resets the flags and ids. A Get method reads the
 * file, or the string field when no file name is set, deserializes it into the shared XMLContent
 * and picks data from the top level, the Response or the Command. The small accessors such as
 * GetResponseID read whatever XMLContent the last read or reset left, so they belong after the
 * matching Get call.
 */
namespace DigitalFrame.XMLModule
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Keeps all input and output state in public fields, so one instance handles one message at a
    /// time. Writing a message touches only that kind's string field, file and list. Every reader
    /// replaces the single XMLContent, so parsing a playlist message discards a device message
    /// parsed just before.
    /// </summary>
    public class DFXMLModule
    {
        // Fields
        public bool IsResponse = false;
        /// <summary>
        /// Together with IsResponse above, this chooses the envelope. Each writer tests IsResponse
        /// first, both in the header branch and when attaching the Property at the end, so
        /// IsResponse wins when both are true. With neither set, items or attributes go straight
        /// under PFP with no Property. _FinishXML clears both after every Set call, so they must be
        /// set again before each message.
        /// </summary>
        public bool IsCommand = false;
        /// <summary>
        /// Matters only for a Command. True writes type SET and builds the full body from the info
        /// fields. False writes type GET, and each writer returns right after the GET part without
        /// looking at the info lists.
        /// </summary>
        public bool IsSET = false;
        /// <summary>
        /// Each non-empty *FileName makes the writer also save the document to that path, creating
        /// or overwriting the file. It also makes the reader load from that path instead of from
        /// the string field. _FinishXML leaves these names alone, so a name stays in force for
        /// every later call until a caller clears it.
        /// </summary>
        public string GeneralFileName = string.Empty;
        public string PlaylistFileName = string.Empty;
        public string ChannelFileName = string.Empty;
        public string AlbumFileName = string.Empty;
        public string PhotoFileName = string.Empty;
        public string DeviceFileName = string.Empty;
        public string CardFileName = string.Empty;
        /// <summary>
        /// Each *String receives the text of the last message written for its kind, and is the
        /// reader's input when no file name is set. After a read it holds the text that was
        /// actually parsed. When that came from a file, only the root element is kept, without the
        /// XML declaration.
        /// </summary>
        public string GeneralString = string.Empty;
        public string PlaylistString = string.Empty;
        public string ChannelString = string.Empty;
        public string AlbumString = string.Empty;
        public string PhotoString = string.Empty;
        public string DeviceString = string.Empty;
        public string CardString = string.Empty;
        /// <summary>
        /// A Response header is filled only when this is non-empty. With IsResponse set and this
        /// empty, the writer skips the header branch, still builds the body, and emits a Response
        /// with no id or status around a Property with no name.
        /// </summary>
        public string Response_ID = string.Empty;
        /// <summary>
        /// With IsCommand set but this empty, the header branch is skipped and IsSET has no effect.
        /// The full body is then built and placed under a Command element that has no id or type
        /// attribute.
        /// </summary>
        public string Command_ID = string.Empty;
        /// <summary>
        /// When false and a Response_ID is set, the Response carries status FAILED together with
        /// ResponseErrorCode and ResponseErrorMsg, and the info body is skipped. The general writer
        /// nests the two error elements inside the Property. Every other writer places them
        /// directly under PFP beside the Response.
        /// </summary>
        public bool IsResponseStatusOK = true;
        public string ResponseErrorCode = "";
        public string ResponseErrorMsg = "";
        /// <summary>
        /// Read only by the general writer, where a non-empty value replaces General as the
        /// Property name attribute. _FinishXML does not reset it, so it carries over to later
        /// general messages.
        /// </summary>
        public string PropertyName = "";
        /// <summary>
        /// Every reader replaces this before parsing, so a message that does not parse leaves it
        /// empty.
        /// </summary>
        public XMLContent XMLContent = new XMLContent();
        /// <summary>
        /// Inputs for the collection writers. Each of those writers empties its list after a full
        /// write, but not when it returns early for a failed Response or a GET. In those cases,
        /// items left here go out with the next message of that kind.
        /// </summary>
        public List<XMLPlaylistInfo> PlaylistInfoList = new List<XMLPlaylistInfo>();
        public List<XMLChannelInfo> ChannelInfoList = new List<XMLChannelInfo>();
        public List<XMLAlbumInfo> AlbumInfoList = new List<XMLAlbumInfo>();
        public List<XMLPhotoInfo> PhotoInfoList = new List<XMLPhotoInfo>();
        /// <summary>
        /// Single-record inputs for the general, device and card writers. Unlike the lists above,
        /// the writers never clear these, so values set for one message remain for the next. The
        /// Get methods return new objects and do not assign these fields.
        /// </summary>
        public XMLGeneralInfo GeneralInfo = new XMLGeneralInfo();
        public XMLDeviceInfo DeviceInfo = new XMLDeviceInfo();
        public XMLCardInfo CardInfo = new XMLCardInfo();
        public string PlaylistID = string.Empty;
        public string ChannelID = string.Empty;
        public string AlbumID = string.Empty;
        public string PhotoID = string.Empty;
        public string CardID = string.Empty;
        /// <summary>
        /// Backing fields for Instance and Instance2. Each is created on first access and then
        /// reused, so all callers of one property share every public field below.
        /// </summary>
        private static DFXMLModule _instance = null;
        private static DFXMLModule _instance2 = null;

        // Methods
        private void _InitAlbumXML()
        {
            // Replacing XMLContent drops the last parsed message. Until the next read, accessors
            // such as GetResponseID and GetCommandType return empty strings.
            this.XMLContent = new XMLContent();
        }

        /// <summary>
        /// Builds an Albums message from AlbumInfoList. Each entry becomes an Album element with
        /// id, guid and account attributes, followed by Name and Description children. A failed
        /// Response, or a GET command, ends early with a header-only document. Otherwise the albums
        /// collect under the Property, or go directly under PFP when neither flag is set.
        /// </summary>
        private void _WriteAlbumXML()
        {
            // Because of this reset, any message read earlier is gone after an album write, even
            // though nothing here fills XMLContent again.
            this._InitAlbumXML();
            XmlDocument document = new XmlDocument();
            // The root is parsed from text so that the document already holds the UTF-8
            // declaration. WriteContentTo later emits it ahead of the PFP element, both to the
            // file and to the string.
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><PFP></PFP>");
            // All five header elements are created up front. Only those the chosen branch appends
            // reach the output; the others, such as an unused Command or ErrorCode, are simply
            // dropped with the document.
            XmlElement newChild = document.CreateElement("Response");
            XmlElement element2 = document.CreateElement("Property");
            XmlElement element3 = document.CreateElement("Command");
            XmlElement element4 = document.CreateElement("ErrorCode");
            XmlElement element5 = document.CreateElement("ErrorMessage");
            if (this.IsResponse)
            {
                // Without a Response_ID this block is skipped and the Response stays blank: no id,
                // no status and a Property with no name. The body below is still built in that
                // case.
                if ((((this.Response_ID != null) && (this.Response_ID != string.Empty)) && this.IsResponse))
                {
                    newChild.SetAttribute("id", this.Response_ID);
                    // Status starts as OK and is overwritten with FAILED when needed, since
                    // SetAttribute replaces an existing value instead of adding a second one.
                    newChild.SetAttribute("status", "OK");
                    if (!this.IsResponseStatusOK)
                    {
                        newChild.SetAttribute("status", "FAILED");
                    }
                    element2.SetAttribute("name", "Albums");
                    // The Response is appended here and again after the body. AppendChild moves a
                    // node that is already in the tree, so the second call only moves it to the
                    // last position and never duplicates it.
                    document.DocumentElement.AppendChild(newChild);
                    // For a failed Response the header is the whole message. ErrorCode and
                    // ErrorMessage become siblings of the Response under PFP, the Response gets no
                    // Property child, and AlbumInfoList is neither written nor cleared.
                    if (!this.IsResponseStatusOK)
                    {
                        element4.InnerText = this.ResponseErrorCode;
                        element5.InnerText = this.ResponseErrorMsg;
                        document.DocumentElement.AppendChild(element4);
                        document.DocumentElement.AppendChild(element5);
                        // The document is serialized into memory with the same UTF-8 encoding and
                        // four-space indentation as the file copy, so the string and the file get
                        // the same text.
                        MemoryStream stream2 = new MemoryStream();
                        XmlTextWriter writer2 = new XmlTextWriter(stream2, Encoding.UTF8);
                        writer2.Formatting = Formatting.Indented;
                        writer2.Indentation = 4;
                        document.WriteContentTo(writer2);
                        writer2.Flush();
                        // Rewinding is required. After Flush the stream position is at the end,
                        // and ReadToEnd from there would return an empty string.
                        stream2.Position = 0L;
                        // The StreamReader detects the UTF-8 byte order mark that the writer emits
                        // for Encoding.UTF8 and skips it, so the stored string starts at the XML
                        // declaration.
                        StreamReader reader2 = new StreamReader(stream2);
                        this.AlbumString = "";
                        this.AlbumString = reader2.ReadToEnd();
                        writer2.Close();
                        stream2.Close();
                        reader2.Dispose();
                        return;
                    }
                }
            }
            else if ((this.IsCommand && (this.Command_ID != null)) && (this.Command_ID != string.Empty))
            {
                // Reached only when IsResponse is false, IsCommand is true and Command_ID is
                // non-empty. The Command is attached to the root now; its Property is added later
                // on either path.
                element3.SetAttribute("id", this.Command_ID);
                if (this.IsSET)
                {
                    element3.SetAttribute("type", "SET");
                }
                else
                {
                    element3.SetAttribute("type", "GET");
                }
                element2.SetAttribute("name", "Albums");
                document.DocumentElement.AppendChild(element3);
                // A GET asks for the whole album list, so it goes out with an empty Albums
                // Property and no Album elements. AlbumInfoList is not read and not cleared on
                // this path.
                if (!this.IsSET)
                {
                    // The Command is already the root's only child, so appending it again just
                    // moves it to where it already is.
                    element3.AppendChild(element2);
                    document.DocumentElement.AppendChild(element3);
                    if (((this.AlbumFileName != null) && (this.AlbumFileName != string.Empty)))
                    {
                        // XmlTextWriter on a path creates the file or overwrites an existing one.
                        // It is closed right after writing, so the file is complete before the
                        // string copy is made.
                        XmlTextWriter writer3 = new XmlTextWriter(this.AlbumFileName, Encoding.UTF8);
                        writer3.Formatting = Formatting.Indented;
                        writer3.Indentation = 4;
                        document.WriteContentTo(writer3);
                        writer3.Flush();
                        writer3.Close();
                    }
                    MemoryStream stream4 = new MemoryStream();
                    XmlTextWriter writer4 = new XmlTextWriter(stream4, Encoding.UTF8);
                    writer4.Formatting = Formatting.Indented;
                    writer4.Indentation = 4;
                    document.WriteContentTo(writer4);
                    writer4.Flush();
                    stream4.Position = 0L;
                    StreamReader reader3 = new StreamReader(stream4);
                    this.AlbumString = "";
                    this.AlbumString = reader3.ReadToEnd();
                    writer4.Close();
                    stream4.Close();
                    reader3.Dispose();
                    return;
                }
            }
            // A list set to null by a caller is replaced with an empty one, so the loop and the
            // Clear at the end do not fail. An empty list yields a Property with no Album
            // children.
            if ((this.AlbumInfoList == null))
            {
                this.AlbumInfoList = new List<XMLAlbumInfo>();
            }
            // Example: two albums with ids 1 and 2 inside a SET command give PFP, then Command,
            // then a Property named Albums, holding Album id 1 and then Album id 2, each with its
            // Name and Description.
            foreach (XMLAlbumInfo info in this.AlbumInfoList)
            {
                // id, guid and account are attributes of the Album element, while Name and
                // Description are child elements appended in that order. Both children are present
                // for every album, even when their text is empty.
                XmlElement element6 = document.CreateElement("Album");
                element6.SetAttribute("id", info.id);
                element6.SetAttribute("guid", info.guid);
                element6.SetAttribute("account", info.account);
                XmlElement element7 = document.CreateElement("Name");
                element7.InnerText = info.name;
                // Reading InnerXml gives the escaped form of the text just assigned. Escaping
                // turns "&" into "&amp;", so plain text never yields "&#" here; only a character
                // reference produced during serialization does, and that is what gets stripped.
                if ((element7.InnerXml.IndexOf("&#") != -1))
                {
                    element7.InnerXml = this.ParseXMLIllegalChar(element7.InnerXml);
                }
                XmlElement element8 = document.CreateElement("Description");
                element8.InnerText = info.description;
                if ((element8.InnerXml.IndexOf("&#") != -1))
                {
                    element8.InnerXml = this.ParseXMLIllegalChar(element8.InnerXml);
                }
                element6.AppendChild(element7);
                element6.AppendChild(element8);
                // Inside a Response or a Command the albums collect under the one shared Property
                // element, which is attached only after the loop. Without either flag each Album
                // goes straight under PFP.
                if ((this.IsResponse || this.IsCommand))
                {
                    element2.AppendChild(element6);
                    continue;
                }
                document.DocumentElement.AppendChild(element6);
            }
            // Attaching the Property after the loop places it with every album already inside. For
            // a Response this also re-appends the Response added in the header branch, which moves
            // it rather than copying it.
            if (this.IsResponse)
            {
                newChild.AppendChild(element2);
                document.DocumentElement.AppendChild(newChild);
            }
            else if (this.IsCommand)
            {
                element3.AppendChild(element2);
                document.DocumentElement.AppendChild(element3);
            }
            if (((this.AlbumFileName != null) && (this.AlbumFileName != string.Empty)))
            {
                XmlTextWriter writer5 = new XmlTextWriter(this.AlbumFileName, Encoding.UTF8);
                writer5.Formatting = Formatting.Indented;
                writer5.Indentation = 4;
                document.WriteContentTo(writer5);
                writer5.Flush();
                writer5.Close();
            }
            // The string copy is made whether or not a file was written, so AlbumString always
            // holds this message afterwards.
            MemoryStream stream6 = new MemoryStream();
            XmlTextWriter writer6 = new XmlTextWriter(stream6, Encoding.UTF8);
            writer6.Formatting = Formatting.Indented;
            writer6.Indentation = 4;
            document.WriteContentTo(writer6);
            writer6.Flush();
            stream6.Position = 0L;
            StreamReader reader4 = new StreamReader(stream6);
            this.AlbumString = "";
            this.AlbumString = reader4.ReadToEnd();
            writer6.Close();
            stream6.Close();
            reader4.Dispose();
            // The list is cleared only here, after a full write, so the next album message starts
            // empty unless the caller refills it.
            this.AlbumInfoList.Clear();
        }

        /// <summary>
        /// Fills XMLContent from AlbumFileName when that is set, and from AlbumString otherwise.
        /// The text it used is left in AlbumString. A file error is logged and leaves the text
        /// empty, so the method returns with XMLContent as the fresh empty object. A parse error is
        /// swallowed with the same result.
        /// </summary>
        private void _ReadAlbumXML()
        {
            this._InitAlbumXML();
            XmlSerializer serializer = new XmlSerializer(typeof(XMLContent));
            string text = string.Empty;
            try
            {
                if (((this.AlbumFileName != null) && (this.AlbumFileName != string.Empty)))
                {
                    text = this.ReadXML(this.AlbumFileName);
                }
                else
                {
                    text = this.AlbumString;
                }
                // Storing the text back means AlbumString mirrors the file after a file read. When
                // ReadXML throws, this line is skipped and the earlier AlbumString survives.
                this.AlbumString = text;
            }
            catch (Exception exception)
            {
                Console.WriteLine("AlbumXML Read Exception msg:" + exception.Message);
            }

            // An empty message never reaches the serializer, which would throw on it.
            if ((text == string.Empty))
            {
                return;
            }
            try
            {
                StringReader reader = new StringReader(text);
                this.XMLContent = (XMLContent)serializer.Deserialize(reader);
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Left empty, as are the general and device versions. Those three writers therefore keep
        /// the last parsed XMLContent, while the album, channel, playlist and photo writers reset
        /// it.
        /// </summary>
        private void _InitCardXML()
        {
        }

        /// <summary>
        /// Builds a Card message from CardInfo as a flat list of Attribute elements, each a name
        /// and value pair. Empty or null fields are left out, and cardphotolibrary yields one
        /// CardPhotoLibrary attribute per entry. A GET command instead carries a single Attribute
        /// named Card whose value is cardname.
        /// </summary>
        private void _WriteCardXML()
        {
            this._InitCardXML();
            XmlDocument document = new XmlDocument();
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><PFP></PFP>");
            XmlElement newChild = document.CreateElement("Response");
            XmlElement element2 = document.CreateElement("Property");
            XmlElement element3 = document.CreateElement("Command");
            XmlElement element4 = document.CreateElement("ErrorCode");
            XmlElement element5 = document.CreateElement("ErrorMessage");
            if (this.IsResponse)
            {
                if (((this.Response_ID != null) && (this.Response_ID != string.Empty)))
                {
                    newChild.SetAttribute("id", this.Response_ID);
                    newChild.SetAttribute("status", "OK");
                    if (!this.IsResponseStatusOK)
                    {
                        newChild.SetAttribute("status", "FAILED");
                    }
                    element2.SetAttribute("name", "Card");
                    document.DocumentElement.AppendChild(newChild);
                    if (!this.IsResponseStatusOK)
                    {
                        element4.InnerText = this.ResponseErrorCode;
                        element5.InnerText = this.ResponseErrorMsg;
                        document.DocumentElement.AppendChild(element4);
                        document.DocumentElement.AppendChild(element5);
                        MemoryStream stream2 = new MemoryStream();
                        XmlTextWriter writer2 = new XmlTextWriter(stream2, Encoding.UTF8);
                        writer2.Formatting = Formatting.Indented;
                        writer2.Indentation = 4;
                        document.WriteContentTo(writer2);
                        writer2.Flush();
                        stream2.Position = 0L;
                        StreamReader reader2 = new StreamReader(stream2);
                        this.CardString = "";
                        this.CardString = reader2.ReadToEnd();
                        writer2.Close();
                        stream2.Close();
                        reader2.Dispose();
                        return;
                    }
                }
            }
            else if ((this.IsCommand && (this.Command_ID != null)) && (this.Command_ID != string.Empty))
            {
                element3.SetAttribute("id", this.Command_ID);
                if (this.IsSET)
                {
                    element3.SetAttribute("type", "SET");
                }
                else
                {
                    element3.SetAttribute("type", "GET");
                }
                element2.SetAttribute("name", "Card");
                document.DocumentElement.AppendChild(element3);
                if (!this.IsSET)
                {
                    // A GET names the card to fetch by putting cardname in an attribute named
                    // Card. ParseGETCardAttributeArray reads that name back into cardid, so on the
                    // receiving side the card name arrives as the id.
                    XmlElement element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "Card");
                    element6.SetAttribute("value", this.CardInfo.cardname);
                    element2.AppendChild(element6);
                    element3.AppendChild(element2);
                    document.DocumentElement.AppendChild(element3);
                    if (((this.CardFileName != null) && (this.CardFileName != string.Empty)))
                    {
                        XmlTextWriter writer3 = new XmlTextWriter(this.CardFileName, Encoding.UTF8);
                        writer3.Formatting = Formatting.Indented;
                        writer3.Indentation = 4;
                        document.WriteContentTo(writer3);
                        writer3.Flush();
                        writer3.Close();
                    }
                    MemoryStream stream4 = new MemoryStream();
                    XmlTextWriter writer4 = new XmlTextWriter(stream4, Encoding.UTF8);
                    writer4.Formatting = Formatting.Indented;
                    writer4.Indentation = 4;
                    document.WriteContentTo(writer4);
                    writer4.Flush();
                    stream4.Position = 0L;
                    StreamReader reader3 = new StreamReader(stream4);
                    this.CardString = "";
                    this.CardString = reader3.ReadToEnd();
                    writer4.Close();
                    stream4.Close();
                    reader3.Dispose();
                    return;
                }
            }
            // Assigned here only so the variable is definitely set. Each field that is present
            // replaces it with a fresh element.
            XmlElement element7 = document.CreateElement("Attribute");
            // Seven fixed slots fix the attribute order: name, description, total size, free size,
            // folder path, ContainsMyGallery, then the photo library. A null or empty field skips
            // its slot through continue, so nothing is appended for it.
            for (int i = 0; i < 7; i++)
            {
                if ((i == 0))
                {
                    if (((this.CardInfo.cardname == null) || (this.CardInfo.cardname == string.Empty)))
                    {
                        continue;
                    }
                    element7 = document.CreateElement("Attribute");
                    element7.SetAttribute("name", "CardName");
                    element7.SetAttribute("value", this.CardInfo.cardname);
                }
                else if ((i == 1))
                {
                    if (((this.CardInfo.carddescription == null) || (this.CardInfo.carddescription == string.Empty)))
                    {
                        continue;
                    }
                    element7 = document.CreateElement("Attribute");
                    element7.SetAttribute("name", "CardDescription");
                    element7.SetAttribute("value", this.CardInfo.carddescription);
                }
                else if ((i == 2))
                {
                    if (((this.CardInfo.cardtotalsize == null) || (this.CardInfo.cardtotalsize == string.Empty)))
                    {
                        continue;
                    }
                    element7 = document.CreateElement("Attribute");
                    element7.SetAttribute("name", "CardTotalSize");
                    element7.SetAttribute("value", this.CardInfo.cardtotalsize);
                }
                else if ((i == 3))
                {
                    if (((this.CardInfo.cardfreesize == null) || (this.CardInfo.cardfreesize == string.Empty)))
                    {
                        continue;
                    }
                    element7 = document.CreateElement("Attribute");
                    // cardfreesize goes out under the name CardTotalFree. ParseCardAttributeArray
                    // maps that same name back to cardfreesize, so a round trip through these two
                    // methods keeps the value.
                    element7.SetAttribute("name", "CardTotalFree");
                    element7.SetAttribute("value", this.CardInfo.cardfreesize);
                }
                else if ((i == 4))
                {
                    if (((this.CardInfo.cardfolderpath == null) || (this.CardInfo.cardfolderpath == string.Empty)))
                    {
                        continue;
                    }
                    element7 = document.CreateElement("Attribute");
                    element7.SetAttribute("name", "CardFolderPath");
                    element7.SetAttribute("value", this.CardInfo.cardfolderpath);
                }
                else if ((i == 5))
                {
                    if (((this.CardInfo.containsMyGallery == null) || (this.CardInfo.containsMyGallery == string.Empty)))
                    {
                        continue;
                    }
                    element7 = document.CreateElement("Attribute");
                    element7.SetAttribute("name", "ContainsMyGallery");
                    element7.SetAttribute("value", this.CardInfo.containsMyGallery);
                }
                else if ((i == 6))
                {
                    // The library slot appends each entry inside its own loop. The shared code
                    // after the if-chain then appends the last entry again; since AppendChild
                    // moves a node that is already attached, that entry stays last and is not
                    // duplicated. Example: entries A and B give two attributes, A then B.
                    if (((this.CardInfo.cardphotolibrary == null) || (this.CardInfo.cardphotolibrary.Count == 0)))
                    {
                        continue;
                    }
                    foreach (string str in this.CardInfo.cardphotolibrary)
                    {
                        element7 = document.CreateElement("Attribute");
                        element7.SetAttribute("name", "CardPhotoLibrary");
                        element7.SetAttribute("value", str);
                        if ((this.IsResponse || this.IsCommand))
                        {
                            element2.AppendChild(element7);
                        }
                        else
                        {
                            document.DocumentElement.AppendChild(element7);
                        }
                    }
                }
                if ((element7.InnerXml.IndexOf("&#") != -1))
                {
                    element7.InnerXml = this.ParseXMLIllegalChar(element7.InnerXml);
                }
                // Attributes collect under the Property for a Response or Command, and directly
                // under PFP otherwise. This matches the placement the loop above uses for library
                // entries.
                if ((this.IsResponse || this.IsCommand))
                {
                    element2.AppendChild(element7);
                }
                else
                {
                    document.DocumentElement.AppendChild(element7);
                }
            }
            if (this.IsResponse)
            {
                newChild.AppendChild(element2);
                document.DocumentElement.AppendChild(newChild);
            }
            else if (this.IsCommand)
            {
                element3.AppendChild(element2);
                document.DocumentElement.AppendChild(element3);
            }
            if (((this.CardFileName != null) && (this.CardFileName != string.Empty)))
            {
                XmlTextWriter writer5 = new XmlTextWriter(this.CardFileName, Encoding.UTF8);
                writer5.Formatting = Formatting.Indented;
                writer5.Indentation = 4;
                document.WriteContentTo(writer5);
                writer5.Flush();
                writer5.Close();
            }
            MemoryStream stream6 = new MemoryStream();
            XmlTextWriter writer6 = new XmlTextWriter(stream6, Encoding.UTF8);
            writer6.Formatting = Formatting.Indented;
            writer6.Indentation = 4;
            document.WriteContentTo(writer6);
            writer6.Flush();
            stream6.Position = 0L;
            StreamReader reader4 = new StreamReader(stream6);
            this.CardString = "";
            this.CardString = reader4.ReadToEnd();
            writer6.Close();
            stream6.Close();
            reader4.Dispose();
        }

        /// <summary>
        /// Loads the card message into XMLContent, which is reset first. An empty or invalid
        /// message makes Deserialize throw; the error is swallowed, and XMLContent stays empty.
        /// </summary>
        private void _ReadCardXML()
        {
            this.XMLContent = new XMLContent();
            XmlSerializer serializer = new XmlSerializer(typeof(XMLContent));
            string text = string.Empty;
            try
            {
                if (((this.CardFileName != null) && (this.CardFileName != string.Empty)))
                {
                    text = this.ReadXML(this.CardFileName);
                }
                else
                {
                    text = this.CardString;
                }
                this.CardString = text;
            }
            catch (Exception exception)
            {
                Console.WriteLine("CardXML Read Exception msg:" + exception.Message);
            }
            try
            {
                StringReader reader = new StringReader(text);
                this.XMLContent = (XMLContent)serializer.Deserialize(reader);
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Turns name and content pairs into an XMLCardInfo, matching names exactly and with case.
        /// Unknown names are ignored, and a repeated name keeps its last value, except
        /// CardPhotoLibrary, whose values all accumulate in order. Example: CardPhotoLibrary A,
        /// CardName X, CardPhotoLibrary B gives cardname X and a library of A then B.
        /// </summary>
        private XMLCardInfo ParseCardAttributeArray(XMLGeneralInfo[] generalinfo)
        {
            XMLCardInfo info = new XMLCardInfo();
            for (int i = 0; (i < generalinfo.Length); i++)
            {
                if ((generalinfo[i].name == "CardName"))
                {
                    info.cardname = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "CardDescription"))
                {
                    info.carddescription = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "CardTotalSize"))
                {
                    info.cardtotalsize = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "CardTotalFree"))
                {
                    info.cardfreesize = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "CardFolderPath"))
                {
                    info.cardfolderpath = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "CardPhotoLibrary"))
                {
                    info.cardphotolibrary.Add(generalinfo[i].content);
                }
                else if ((generalinfo[i].name == "ContainsMyGallery"))
                {
                    info.containsMyGallery = generalinfo[i].content;
                }
            }
            return info;
        }

        /// <summary>
        /// Reads only the ids a GET may carry, keeping the last value for each name. The playlist
        /// id comes from an attribute named Playlist and the card id from one named Card. For a
        /// card GET built by _WriteCardXML, cardid therefore receives the card name.
        /// </summary>
        private XMLCardInfo ParseGETCardAttributeArray(XMLGeneralInfo[] generalinfo)
        {
            XMLCardInfo info = new XMLCardInfo();
            for (int i = 0; (i < generalinfo.Length); i++)
            {
                if ((generalinfo[i].name == "Card"))
                {
                    info.cardid = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Playlist"))
                {
                    info.playlistid = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Channel"))
                {
                    info.channelid = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Album"))
                {
                    info.albumid = generalinfo[i].content;
                }
            }
            return info;
        }

        /// <summary>
        /// Returns the file's root element as text. MoveToContent skips the declaration, comments
        /// and whitespace in front of the root, and ReadOuterXml returns that element with all its
        /// children, so the declaration is not part of the result. Errors are passed on to the
        /// caller.
        /// </summary>
        private string ReadXML(string filename)
        {
            XmlTextReader reader = new XmlTextReader(filename);
            // With no resolver, the reader does not fetch external DTDs or entities that the file
            // refers to.
            reader.XmlResolver = null;
            string str = string.Empty;
            try
            {
                reader.MoveToContent();
                str = reader.ReadOuterXml();
            }
            catch (Exception exception)
            {
                throw exception;
            }
            reader.Close();
            return str;
        }

        /// <summary>
        /// Returns a stream positioned at 0 that holds str in StreamWriter's default encoding,
        /// UTF-8 without a byte order mark. The writer is flushed but not closed, since closing it
        /// would also close the stream being returned. The constructor argument only sets the
        /// initial capacity, and the stream grows if the encoded text is longer.
        /// </summary>
        private Stream String2Stream(string str)
        {
            Stream stream = new MemoryStream(str.Length);
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(str);
            writer.Flush();
            stream.Position = 0L;
            return stream;
        }

        /// <summary>
        /// Reads the rest of the stream from its current position as text. Disposing the reader
        /// also closes the stream the caller passed in.
        /// </summary>
        private string Stream2String(Stream stream)
        {
            string str2 = string.Empty;
            using (StreamReader reader = new StreamReader(stream))
            {
                str2 = reader.ReadToEnd();
            }
            return str2;
        }

        /// <summary>
        /// Removes every numeric character reference from an element's serialized inner XML. The
        /// rest is already escaped, so it is returned as it stands. Worked example: "a&amp;#x1;b"
        /// loses "&amp;#x1;" and becomes "ab". Callers reach this only when the text holds "&amp;#".
        /// </summary>
        private string ParseXMLIllegalChar(string xmltext)
        {
            // The pattern is lazy, so each match stops at the first ";" after "&#". In "&#65;x;"
            // only "&#65;" matches. Multiline has no effect because the pattern has no anchors,
            // and "." does not cross a line break, so a reference cannot span lines.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(&#.*?;)", System.Text.RegularExpressions.RegexOptions.Multiline);
            System.Text.RegularExpressions.MatchCollection matchs = regex.Matches(xmltext);
            foreach (System.Text.RegularExpressions.Match match in regex.Matches(xmltext))
            {

                // Replace removes every occurrence of the matched text, not just this one.
                // Example: in "&#1;x&#1;" the first match removes both references and leaves "x";
                // the second match then finds nothing left to replace.
                xmltext = xmltext.Replace(match.Groups[1].Value, "");
            }

            return xmltext;
        }

        private void _InitChannelXML()
        {
            this.XMLContent = new XMLContent();
        }

        /// <summary>
        /// Builds a Channels message from ChannelInfoList. Each Channel element has an id attribute
        /// and one child element per non-empty field, in a fixed order; a null or empty field
        /// produces no element at all. Header handling, the GET shortcut, file output and the final
        /// Clear follow the album writer.
        /// </summary>
        private void _WriteChannelXML()
        {
            this._InitChannelXML();
            XmlDocument document = new XmlDocument();
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><PFP></PFP>");
            XmlElement newChild = document.CreateElement("Response");
            XmlElement element2 = document.CreateElement("Property");
            XmlElement element3 = document.CreateElement("Command");
            XmlElement element4 = document.CreateElement("ErrorCode");
            XmlElement element5 = document.CreateElement("ErrorMessage");
            XmlElement element6 = document.CreateElement("Attribute");
            if (this.IsResponse)
            {
                if ((((this.Response_ID != null) && (this.Response_ID != string.Empty)) && this.IsResponse))
                {
                    newChild.SetAttribute("id", this.Response_ID);
                    newChild.SetAttribute("status", "OK");
                    if (!this.IsResponseStatusOK)
                    {
                        newChild.SetAttribute("status", "FAILED");
                    }
                    element2.SetAttribute("name", "Channels");
                    document.DocumentElement.AppendChild(newChild);
                    if (!this.IsResponseStatusOK)
                    {
                        element4.InnerText = this.ResponseErrorCode;
                        element5.InnerText = this.ResponseErrorMsg;
                        document.DocumentElement.AppendChild(element4);
                        document.DocumentElement.AppendChild(element5);
                        MemoryStream stream2 = new MemoryStream();
                        XmlTextWriter writer2 = new XmlTextWriter(stream2, Encoding.UTF8);
                        writer2.Formatting = Formatting.Indented;
                        writer2.Indentation = 4;
                        document.WriteContentTo(writer2);
                        writer2.Flush();
                        stream2.Position = 0L;
                        StreamReader reader2 = new StreamReader(stream2);
                        this.ChannelString = "";
                        this.ChannelString = reader2.ReadToEnd();
                        writer2.Close();
                        stream2.Close();
                        reader2.Dispose();
                        return;
                    }
                }
            }
            else if ((this.IsCommand && (this.Command_ID != null)) && (this.Command_ID != string.Empty))
            {
                element3.SetAttribute("id", this.Command_ID);
                if (this.IsSET)
                {
                    element3.SetAttribute("type", "SET");
                }
                else
                {
                    element3.SetAttribute("type", "GET");
                }
                element2.SetAttribute("name", "Channels");
                document.DocumentElement.AppendChild(element3);
                // A channel GET likewise sends an empty Channels Property and leaves
                // ChannelInfoList untouched.
                if (!this.IsSET)
                {
                    element3.AppendChild(element2);
                    document.DocumentElement.AppendChild(element3);
                    if (((this.ChannelFileName != null) && (this.ChannelFileName != string.Empty)))
                    {
                        XmlTextWriter writer3 = new XmlTextWriter(this.ChannelFileName, Encoding.UTF8);
                        writer3.Formatting = Formatting.Indented;
                        writer3.Indentation = 4;
                        document.WriteContentTo(writer3);
                        writer3.Flush();
                        writer3.Close();
                    }
                    MemoryStream stream4 = new MemoryStream();
                    XmlTextWriter writer4 = new XmlTextWriter(stream4, Encoding.UTF8);
                    writer4.Formatting = Formatting.Indented;
                    writer4.Indentation = 4;
                    document.WriteContentTo(writer4);
                    writer4.Flush();
                    stream4.Position = 0L;
                    StreamReader reader3 = new StreamReader(stream4);
                    this.ChannelString = "";
                    this.ChannelString = reader3.ReadToEnd();
                    writer4.Close();
                    stream4.Close();
                    reader3.Dispose();
                    return;
                }
            }
            if ((this.ChannelInfoList == null))
            {
                this.ChannelInfoList = new List<XMLChannelInfo>();
            }
            foreach (XMLChannelInfo info in this.ChannelInfoList)
            {
                // Example: a channel with id 5 where only name is set becomes a Channel with id 5
                // and a single Name child. A channel with no fields set becomes an empty Channel
                // element that carries only its id.
                XmlElement element7 = document.CreateElement("Channel");
                element7.SetAttribute("id", info.id);
                // Every child below is optional. The order of these tests is the order in which
                // the elements appear inside the Channel.
                if (((info.description != null) && (info.description != "")))
                {
                    XmlElement element8 = document.CreateElement("Description");
                    element8.InnerText = info.description;
                    element7.AppendChild(element8);
                    // The cleanup runs after the append, which works because it replaces InnerXml
                    // on the same element object that is already in the tree.
                    if ((element8.InnerXml.IndexOf("&#") != -1))
                    {
                        element8.InnerXml = this.ParseXMLIllegalChar(element8.InnerXml);
                    }
                }
                if (((info.name != null) && (info.name != "")))
                {
                    XmlElement element9 = document.CreateElement("Name");
                    element9.InnerText = info.name;
                    element7.AppendChild(element9);
                    if ((element9.InnerXml.IndexOf("&#") != -1))
                    {
                        element9.InnerXml = this.ParseXMLIllegalChar(element9.InnerXml);
                    }
                }
                if (((info.resource != null) && (info.resource != "")))
                {
                    XmlElement element10 = document.CreateElement("Resource");
                    element10.InnerText = info.resource;
                    element7.AppendChild(element10);
                    if ((element10.InnerXml.IndexOf("&#") != -1))
                    {
                        element10.InnerXml = this.ParseXMLIllegalChar(element10.InnerXml);
                    }
                }
                if (((info.imagepath != null) && (info.imagepath != "")))
                {
                    XmlElement element11 = document.CreateElement("ImagePath");
                    element11.InnerText = info.imagepath;
                    element7.AppendChild(element11);
                    if ((element11.InnerXml.IndexOf("&#") != -1))
                    {
                        element11.InnerXml = this.ParseXMLIllegalChar(element11.InnerXml);
                    }
                }
                if (((info.pluginguid != null) && (info.pluginguid != "")))
                {
                    XmlElement element12 = document.CreateElement("Pluginguid");
                    element12.InnerText = info.pluginguid;
                    element7.AppendChild(element12);
                }
                if (((info.playstyle != null) && (info.playstyle != "")))
                {
                    XmlElement element13 = document.CreateElement("Playstyle");
                    element13.InnerText = info.playstyle;
                    element7.AppendChild(element13);
                }
                if (((info.account != null) && (info.account != "")))
                {
                    XmlElement element14 = document.CreateElement("Account");
                    element14.InnerText = info.account;
                    element7.AppendChild(element14);
                    if ((element14.InnerXml.IndexOf("&#") != -1))
                    {
                        element14.InnerXml = this.ParseXMLIllegalChar(element14.InnerXml);
                    }
                }
                if (((info.albummode != null) && (info.albummode != "")))
                {
                    XmlElement element15 = document.CreateElement("Albummode");
                    element15.InnerText = info.albummode;
                    element7.AppendChild(element15);
                }
                if (((info.albumclass != null) && (info.albumclass != "")))
                {
                    XmlElement element16 = document.CreateElement("Albumclass");
                    element16.InnerText = info.albumclass;
                    element7.AppendChild(element16);
                }
                if (((info.choosed != null) && (info.choosed != "")))
                {
                    XmlElement element17 = document.CreateElement("Choosed");
                    element17.InnerText = info.choosed;
                    element7.AppendChild(element17);
                }
                if (((info.keyword != null) && (info.keyword != "")))
                {
                    XmlElement element18 = document.CreateElement("Keyword");
                    element18.InnerText = info.keyword;
                    element7.AppendChild(element18);
                    if ((element18.InnerXml.IndexOf("&#") != -1))
                    {
                        element18.InnerXml = this.ParseXMLIllegalChar(element18.InnerXml);
                    }
                }
                if (((info.customizeddata != null) && (info.customizeddata != "")))
                {
                    XmlElement element19 = document.CreateElement("CustomizedData");
                    // CustomizedData is stored as Base64 of its UTF-8 bytes, so any characters
                    // travel as plain ASCII; for example, "ab" is written as YWI=. A reader has to
                    // decode it the same way to get the original text back.
                    element19.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(info.customizeddata));
                    element7.AppendChild(element19);
                }
                if (((info.albumaccount != null) && (info.albumaccount != "")))
                {
                    XmlElement element20 = document.CreateElement("AlbumAccount");
                    element20.InnerText = info.albumaccount;
                    element7.AppendChild(element20);
                }
                if (((info.albumid != null) && (info.albumid != "")))
                {
                    XmlElement element21 = document.CreateElement("AlbumId");
                    element21.InnerText = info.albumid;
                    element7.AppendChild(element21);
                }
                if (((info.albumpwd != null) && (info.albumpwd != "")))
                {
                    XmlElement element22 = document.CreateElement("AlbumPWD");
                    // AlbumPWD is encoded the same way as CustomizedData, as Base64 of its UTF-8
                    // bytes, so the receiver must decode it before use.
                    element22.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(info.albumpwd));
                    element7.AppendChild(element22);
                }
                if (((info.exportType != null) && (info.exportType != "")))
                {
                    XmlElement element23 = document.CreateElement("ExportType");
                    element23.InnerText = info.exportType.ToString();
                    element7.AppendChild(element23);
                }
                if (((info.playlistName != null) && (info.playlistName != "")))
                {
                    XmlElement element24 = document.CreateElement("PlaylistName");
                    element24.InnerText = info.playlistName.ToString();
                    element7.AppendChild(element24);
                    if ((element24.InnerXml.IndexOf("&#") != -1))
                    {
                        element24.InnerXml = this.ParseXMLIllegalChar(element24.InnerXml);
                    }
                }
                if (((info.modenumber != null) && (info.modenumber != "")))
                {
                    XmlElement element25 = document.CreateElement("ModeNumber");
                    element25.InnerText = info.modenumber;
                    element7.AppendChild(element25);
                }
                if (((info.downloadlimit != null) && (info.downloadlimit != "")))
                {
                    XmlElement element26 = document.CreateElement("DownloadLimit");
                    element26.InnerText = info.downloadlimit;
                    element7.AppendChild(element26);
                }
                if (((info.isdelete != null) && (info.isdelete != "")))
                {
                    XmlElement element27 = document.CreateElement("IsDelete");
                    element27.InnerText = info.isdelete;
                    element7.AppendChild(element27);
                }
                if (((info.channelURL != null) && (info.channelURL != "")))
                {
                    XmlElement element28 = document.CreateElement("ChannelURL");
                    element28.InnerText = info.channelURL;
                    element7.AppendChild(element28);
                }
                if (((info.playAll != null) && (info.playAll != "")))
                {
                    XmlElement element29 = document.CreateElement("PlayAll");
                    element29.InnerText = info.playAll;
                    element7.AppendChild(element29);
                }
                if ((this.IsResponse || this.IsCommand))
                {
                    element2.AppendChild(element7);
                    continue;
                }
                document.DocumentElement.AppendChild(element7);
            }
            if (this.IsResponse)
            {
                newChild.AppendChild(element2);
                document.DocumentElement.AppendChild(newChild);
            }
            else if (this.IsCommand)
            {
                element3.AppendChild(element2);
                document.DocumentElement.AppendChild(element3);
            }
            if (((this.ChannelFileName != null) && (this.ChannelFileName != string.Empty)))
            {
                XmlTextWriter writer5 = new XmlTextWriter(this.ChannelFileName, Encoding.UTF8);
                writer5.Formatting = Formatting.Indented;
                writer5.Indentation = 4;
                document.WriteContentTo(writer5);
                writer5.Flush();
                writer5.Close();
            }
            MemoryStream stream6 = new MemoryStream();
            XmlTextWriter writer6 = new XmlTextWriter(stream6, Encoding.UTF8);
            writer6.Formatting = Formatting.Indented;
            writer6.Indentation = 4;
            document.WriteContentTo(writer6);
            writer6.Flush();
            stream6.Position = 0L;
            // This reader names UTF-8 explicitly, while the other writers rely on detection. A
            // byte order mark, when present, still decides the encoding, so the result is the
            // same.
            StreamReader reader4 = new StreamReader(stream6, Encoding.UTF8);
            this.ChannelString = "";
            this.ChannelString = reader4.ReadToEnd();
            writer6.Close();
            stream6.Close();
            reader4.Dispose();
            this.ChannelInfoList.Clear();
        }

        /// <summary>
        /// Uses the same source choice as the other readers, but a file read failure is logged and
        /// then rethrown. GetChannelCollection therefore fails instead of returning an empty list.
        /// An empty message still returns early, and parse errors are still swallowed.
        /// </summary>
        private void _ReadChannelXML()
        {
            this._InitChannelXML();
            XmlSerializer serializer = new XmlSerializer(typeof(XMLContent));
            string text = string.Empty;
            try
            {
                if (((this.ChannelFileName != null) && (this.ChannelFileName != string.Empty)))
                {
                    text = this.ReadXML(this.ChannelFileName);
                }
                else
                {
                    text = this.ChannelString;
                }
                this.ChannelString = text;
            }
            catch (Exception exception)
            {
                Console.WriteLine("ChannelXML Read Exception msg:" + exception.Message);
                throw exception;
            }
            if ((text == string.Empty))
            {
                return;
            }
            try
            {
                StringReader reader = new StringReader(text);
                this.XMLContent = (XMLContent)serializer.Deserialize(reader);
            }
            catch (Exception exception)
            {
            }
        }

        private void _InitPlaylistXML()
        {
            this.XMLContent = new XMLContent();
        }

        /// <summary>
        /// Builds the playlist message. Playlists go out as Category elements inside a Property
        /// named Categories. Each has an id attribute, a Name child and, when the description is
        /// not the empty string, a Description child. Header handling, the GET shortcut and the
        /// final Clear follow the album writer.
        /// </summary>
        private void _WritePlaylistXML()
        {
            this._InitPlaylistXML();
            XmlDocument document = new XmlDocument();
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><PFP></PFP>");
            XmlElement newChild = document.CreateElement("Response");
            XmlElement element2 = document.CreateElement("Property");
            XmlElement element3 = document.CreateElement("Command");
            XmlElement element4 = document.CreateElement("ErrorCode");
            XmlElement element5 = document.CreateElement("ErrorMessage");
            XmlElement element6 = document.CreateElement("Attribute");
            if (this.IsResponse)
            {
                if ((((this.Response_ID != null) && (this.Response_ID != string.Empty)) && this.IsResponse))
                {
                    newChild.SetAttribute("id", this.Response_ID);
                    newChild.SetAttribute("status", "OK");
                    if (!this.IsResponseStatusOK)
                    {
                        newChild.SetAttribute("status", "FAILED");
                    }
                    element2.SetAttribute("name", "Categories");
                    document.DocumentElement.AppendChild(newChild);
                    if (!this.IsResponseStatusOK)
                    {
                        element4.InnerText = this.ResponseErrorCode;
                        element5.InnerText = this.ResponseErrorMsg;
                        document.DocumentElement.AppendChild(element4);
                        document.DocumentElement.AppendChild(element5);
                        MemoryStream stream2 = new MemoryStream();
                        XmlTextWriter writer2 = new XmlTextWriter(stream2, Encoding.UTF8);
                        writer2.Formatting = Formatting.Indented;
                        writer2.Indentation = 4;
                        document.WriteContentTo(writer2);
                        writer2.Flush();
                        stream2.Position = 0L;
                        StreamReader reader2 = new StreamReader(stream2);
                        this.PlaylistString = "";
                        this.PlaylistString = reader2.ReadToEnd();
                        writer2.Close();
                        stream2.Close();
                        reader2.Dispose();
                        return;
                    }
                }
            }
            else if ((this.IsCommand && (this.Command_ID != null)) && (this.Command_ID != string.Empty))
            {
                element3.SetAttribute("id", this.Command_ID);
                if (this.IsSET)
                {
                    element3.SetAttribute("type", "SET");
                }
                else
                {
                    element3.SetAttribute("type", "GET");
                }
                element2.SetAttribute("name", "Categories");
                document.DocumentElement.AppendChild(element3);
                if (!this.IsSET)
                {
                    element3.AppendChild(element2);
                    document.DocumentElement.AppendChild(element3);
                    if (((this.PlaylistFileName != null) && (this.PlaylistFileName != string.Empty)))
                    {
                        XmlTextWriter writer3 = new XmlTextWriter(this.PlaylistFileName, Encoding.UTF8);
                        writer3.Formatting = Formatting.Indented;
                        writer3.Indentation = 4;
                        document.WriteContentTo(writer3);
                        writer3.Flush();
                        writer3.Close();
                    }
                    MemoryStream stream4 = new MemoryStream();
                    XmlTextWriter writer4 = new XmlTextWriter(stream4, Encoding.UTF8);
                    writer4.Formatting = Formatting.Indented;
                    writer4.Indentation = 4;
                    document.WriteContentTo(writer4);
                    writer4.Flush();
                    stream4.Position = 0L;
                    StreamReader reader3 = new StreamReader(stream4);
                    this.PlaylistString = "";
                    this.PlaylistString = reader3.ReadToEnd();
                    writer4.Close();
                    stream4.Close();
                    reader3.Dispose();
                    return;
                }
            }
            if ((this.PlaylistInfoList == null))
            {
                this.PlaylistInfoList = new List<XMLPlaylistInfo>();
            }
            foreach (XMLPlaylistInfo info in this.PlaylistInfoList)
            {
                // Example: a playlist with id 3, name Trips and description "" becomes a Category
                // with id 3 and only a Name child holding Trips.
                XmlElement element7 = document.CreateElement("Category");
                element7.SetAttribute("id", info.id);
                XmlElement element8 = document.CreateElement("Name");
                element8.InnerText = info.name;
                if ((element8.InnerXml.IndexOf("&#") != -1))
                {
                    element8.InnerXml = this.ParseXMLIllegalChar(element8.InnerXml);
                }
                XmlElement element9 = document.CreateElement("Description");
                element9.InnerText = info.description;
                if ((element9.InnerXml.IndexOf("&#") != -1))
                {
                    element9.InnerXml = this.ParseXMLIllegalChar(element9.InnerXml);
                }
                element7.AppendChild(element8);
                // The Description element is always built and cleaned, but it is attached only
                // when description differs from "". An empty description therefore leaves the
                // Category with just its Name.
                if ((info.description != ""))
                {
                    element7.AppendChild(element9);
                }
                if ((this.IsResponse || this.IsCommand))
                {
                    element2.AppendChild(element7);
                    continue;
                }
                document.DocumentElement.AppendChild(element7);
            }
            if (this.IsResponse)
            {
                newChild.AppendChild(element2);
                document.DocumentElement.AppendChild(newChild);
            }
            else if (this.IsCommand)
            {
                element3.AppendChild(element2);
                document.DocumentElement.AppendChild(element3);
            }
            if (((this.PlaylistFileName != null) && (this.PlaylistFileName != string.Empty)))
            {
                XmlTextWriter writer5 = new XmlTextWriter(this.PlaylistFileName, Encoding.UTF8);
                writer5.Formatting = Formatting.Indented;
                writer5.Indentation = 4;
                document.WriteContentTo(writer5);
                writer5.Flush();
                writer5.Close();
            }
            MemoryStream stream6 = new MemoryStream();
            XmlTextWriter writer6 = new XmlTextWriter(stream6, Encoding.UTF8);
            writer6.Formatting = Formatting.Indented;
            writer6.Indentation = 4;
            document.WriteContentTo(writer6);
            writer6.Flush();
            stream6.Position = 0L;
            StreamReader reader4 = new StreamReader(stream6);
            this.PlaylistString = "";
            this.PlaylistString = reader4.ReadToEnd();
            writer6.Close();
            stream6.Close();
            reader4.Dispose();
            this.PlaylistInfoList.Clear();
        }

        /// <summary>
        /// Follows the album reader step for step, on PlaylistFileName and PlaylistString, and
        /// returns early on an empty message.
        /// </summary>
        private void _ReadPlaylistXML()
        {
            this._InitPlaylistXML();
            XmlSerializer serializer = new XmlSerializer(typeof(XMLContent));
            string text = string.Empty;
            try
            {
                if (((this.PlaylistFileName != null) && (this.PlaylistFileName != string.Empty)))
                {
                    text = this.ReadXML(this.PlaylistFileName);
                }
                else
                {
                    text = this.PlaylistString;
                }
                this.PlaylistString = text;
            }
            catch (Exception exception)
            {
                Console.WriteLine("PlaylistXML Read Exception msg:" + exception.Message);
            }
            if ((text == string.Empty))
            {
                return;
            }
            try
            {
                StringReader reader = new StringReader(text);
                this.XMLContent = (XMLContent)serializer.Deserialize(reader);
            }
            catch (Exception exception)
            {
            }
        }

        private void _InitPhotoXML()
        {
            this.XMLContent = new XMLContent();
        }

        /// <summary>
        /// Builds a Photos message from PhotoInfoList, one Photo element with an id attribute per
        /// entry. Children are appended in the order Description, then Orientation when set, then
        /// Name. Header handling, file output and the final Clear follow the album writer.
        /// </summary>
        private void _WritePhotoXML()
        {
            this._InitPhotoXML();
            XmlDocument document = new XmlDocument();
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><PFP></PFP>");
            XmlElement newChild = document.CreateElement("Response");
            XmlElement element2 = document.CreateElement("Property");
            XmlElement element3 = document.CreateElement("Command");
            XmlElement element4 = document.CreateElement("ErrorCode");
            XmlElement element5 = document.CreateElement("ErrorMessage");
            if (this.IsResponse)
            {
                if ((((this.Response_ID != null) && (this.Response_ID != string.Empty)) && this.IsResponse))
                {
                    newChild.SetAttribute("id", this.Response_ID);
                    newChild.SetAttribute("status", "OK");
                    if (!this.IsResponseStatusOK)
                    {
                        newChild.SetAttribute("status", "FAILED");
                    }
                    element2.SetAttribute("name", "Photos");
                    document.DocumentElement.AppendChild(newChild);
                    if (!this.IsResponseStatusOK)
                    {
                        element4.InnerText = this.ResponseErrorCode;
                        element5.InnerText = this.ResponseErrorMsg;
                        document.DocumentElement.AppendChild(element4);
                        document.DocumentElement.AppendChild(element5);
                        MemoryStream stream2 = new MemoryStream();
                        XmlTextWriter writer2 = new XmlTextWriter(stream2, Encoding.UTF8);
                        writer2.Formatting = Formatting.Indented;
                        writer2.Indentation = 4;
                        document.WriteContentTo(writer2);
                        writer2.Flush();
                        stream2.Position = 0L;
                        StreamReader reader2 = new StreamReader(stream2);
                        this.PhotoString = "";
                        this.PhotoString = reader2.ReadToEnd();
                        writer2.Close();
                        stream2.Close();
                        reader2.Dispose();
                        return;
                    }
                }
            }
            else if ((this.IsCommand && (this.Command_ID != null)) && (this.Command_ID != string.Empty))
            {
                element3.SetAttribute("id", this.Command_ID);
                if (this.IsSET)
                {
                    element3.SetAttribute("type", "SET");
                }
                else
                {
                    element3.SetAttribute("type", "GET");
                }
                element2.SetAttribute("name", "Photos");
                document.DocumentElement.AppendChild(element3);
                if (!this.IsSET)
                {
                    element3.AppendChild(element2);
                    document.DocumentElement.AppendChild(element3);
                    if (((this.PhotoFileName != null) && (this.PhotoFileName != string.Empty)))
                    {
                        XmlTextWriter writer3 = new XmlTextWriter(this.PhotoFileName, Encoding.UTF8);
                        writer3.Formatting = Formatting.Indented;
                        writer3.Indentation = 4;
                        document.WriteContentTo(writer3);
                        writer3.Flush();
                        writer3.Close();
                    }
                    MemoryStream stream4 = new MemoryStream();
                    XmlTextWriter writer4 = new XmlTextWriter(stream4, Encoding.UTF8);
                    writer4.Formatting = Formatting.Indented;
                    writer4.Indentation = 4;
                    document.WriteContentTo(writer4);
                    writer4.Flush();
                    stream4.Position = 0L;
                    StreamReader reader3 = new StreamReader(stream4);
                    this.PhotoString = "";
                    this.PhotoString = reader3.ReadToEnd();
                    writer4.Close();
                    stream4.Close();
                    reader3.Dispose();
                    // PhotoString ends as document.InnerXml, the same declaration and elements
                    // without indentation. This replaces the indented text read from the stream
                    // just before.
                    this.PhotoString = document.InnerXml;
                    return;
                }
            }
            if ((this.PhotoInfoList == null))
            {
                this.PhotoInfoList = new List<XMLPhotoInfo>();
            }
            foreach (XMLPhotoInfo info in this.PhotoInfoList)
            {
                // Example: a photo with name P, description D and orientation 90 becomes a Photo
                // with children Description D, Orientation 90 and Name P, in that order.
                XmlElement element6 = document.CreateElement("Photo");
                element6.SetAttribute("id", info.id);
                XmlElement element7 = document.CreateElement("Name");
                element7.InnerText = info.name;
                if ((element7.InnerXml.IndexOf("&#") != -1))
                {
                    element7.InnerXml = this.ParseXMLIllegalChar(element7.InnerXml);
                }
                XmlElement element8 = document.CreateElement("Description");
                element8.InnerText = info.description;
                if ((element8.InnerXml.IndexOf("&#") != -1))
                {
                    element8.InnerXml = this.ParseXMLIllegalChar(element8.InnerXml);
                }
                // Description is attached before the optional Orientation and before Name, so Name
                // is always the last child of each Photo.
                element6.AppendChild(element8);
                if (((info.orientation != null) && (info.orientation != string.Empty)))
                {
                    XmlElement element9 = document.CreateElement("Orientation");
                    element9.InnerText = info.orientation;
                    if ((element9.InnerXml.IndexOf("&#") != -1))
                    {
                        element9.InnerXml = this.ParseXMLIllegalChar(element9.InnerXml);
                    }
                    element6.AppendChild(element9);
                }
                element6.AppendChild(element7);
                if ((this.IsResponse || this.IsCommand))
                {
                    element2.AppendChild(element6);
                    continue;
                }
                document.DocumentElement.AppendChild(element6);
            }
            if (this.IsResponse)
            {
                newChild.AppendChild(element2);
                document.DocumentElement.AppendChild(newChild);
            }
            else if (this.IsCommand)
            {
                element3.AppendChild(element2);
                document.DocumentElement.AppendChild(element3);
            }
            if (((this.PhotoFileName != null) && (this.PhotoFileName != string.Empty)))
            {
                XmlTextWriter writer5 = new XmlTextWriter(this.PhotoFileName, Encoding.UTF8);
                writer5.Formatting = Formatting.Indented;
                writer5.Indentation = 4;
                document.WriteContentTo(writer5);
                writer5.Flush();
                writer5.Close();
            }
            MemoryStream stream6 = new MemoryStream();
            XmlTextWriter writer6 = new XmlTextWriter(stream6, Encoding.UTF8);
            writer6.Formatting = Formatting.Indented;
            writer6.Indentation = 4;
            document.WriteContentTo(writer6);
            writer6.Flush();
            stream6.Position = 0L;
            StreamReader reader4 = new StreamReader(stream6);
            this.PhotoString = "";
            this.PhotoString = reader4.ReadToEnd();
            writer6.Close();
            stream6.Close();
            reader4.Dispose();
            this.PhotoInfoList.Clear();
        }

        /// <summary>
        /// Follows the album reader step for step, on PhotoFileName and PhotoString, and returns
        /// early on an empty message.
        /// </summary>
        private void _ReadPhotoXML()
        {
            this._InitPhotoXML();
            XmlSerializer serializer = new XmlSerializer(typeof(XMLContent));
            string text = string.Empty;
            try
            {
                if (((this.PhotoFileName != null) && (this.PhotoFileName != string.Empty)))
                {
                    text = this.ReadXML(this.PhotoFileName);
                }
                else
                {
                    text = this.PhotoString;
                }
                this.PhotoString = text;
            }
            catch (Exception exception)
            {
                Console.WriteLine("PhotoXML Read Exception msg:" + exception.Message);
            }
            if ((text == string.Empty))
            {
                return;
            }
            try
            {
                StringReader reader = new StringReader(text);
                this.XMLContent = (XMLContent)serializer.Deserialize(reader);
            }
            catch (Exception exception)
            {
            }
        }

        private void _InitGeneralXML()
        {
        }

        /// <summary>
        /// Builds a general-settings message from GeneralInfo as Attribute name and value pairs. A
        /// non-empty PropertyName replaces General as the Property name. Unlike the other writers,
        /// a failed Response nests ErrorCode and ErrorMessage inside the Property inside the
        /// Response, and a GET sends the non-empty ids as attributes.
        /// </summary>
        private void _WriteGeneralXML()
        {
            this._InitGeneralXML();
            XmlDocument document = new XmlDocument();
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><PFP></PFP>");
            XmlElement newChild = document.CreateElement("Response");
            XmlElement element2 = document.CreateElement("Property");
            XmlElement element3 = document.CreateElement("Command");
            XmlElement element4 = document.CreateElement("ErrorCode");
            XmlElement element5 = document.CreateElement("ErrorMessage");
            if (this.IsResponse)
            {
                if (((this.Response_ID != null) && (this.Response_ID != string.Empty)))
                {
                    newChild.SetAttribute("id", this.Response_ID);
                    newChild.SetAttribute("status", "OK");
                    if (!this.IsResponseStatusOK)
                    {
                        newChild.SetAttribute("status", "FAILED");
                    }
                    if (((this.PropertyName != null) && (this.PropertyName != string.Empty)))
                    {
                        element2.SetAttribute("name", this.PropertyName);
                    }
                    else
                    {
                        element2.SetAttribute("name", "General");
                    }
                    document.DocumentElement.AppendChild(newChild);
                    // On failure the Property goes under the Response before the error elements
                    // are added to it, giving PFP, Response, Property, then ErrorCode and
                    // ErrorMessage. Re-appending the Response only moves it, and no settings
                    // attributes are written.
                    if (!this.IsResponseStatusOK)
                    {
                        if (((this.PropertyName != null) && (this.PropertyName != string.Empty)))
                        {
                            element2.SetAttribute("name", this.PropertyName);
                        }
                        else
                        {
                            element2.SetAttribute("name", "General");
                        }
                        newChild.AppendChild(element2);
                        element4.InnerText = this.ResponseErrorCode;
                        element5.InnerText = this.ResponseErrorMsg;
                        element2.AppendChild(element4);
                        element2.AppendChild(element5);
                        document.DocumentElement.AppendChild(newChild);
                        MemoryStream stream2 = new MemoryStream();
                        XmlTextWriter writer2 = new XmlTextWriter(stream2, Encoding.UTF8);
                        writer2.Formatting = Formatting.Indented;
                        writer2.Indentation = 4;
                        document.WriteContentTo(writer2);
                        writer2.Flush();
                        stream2.Position = 0L;
                        StreamReader reader2 = new StreamReader(stream2);
                        this.GeneralString = "";
                        this.GeneralString = reader2.ReadToEnd();
                        writer2.Close();
                        stream2.Close();
                        reader2.Dispose();
                        return;
                    }
                }
            }
            else if ((this.IsCommand && (this.Command_ID != null)) && (this.Command_ID != string.Empty))
            {
                element3.SetAttribute("id", this.Command_ID);
                if (this.IsSET)
                {
                    element3.SetAttribute("type", "SET");
                }
                else
                {
                    element3.SetAttribute("type", "GET");
                }
                if (((this.PropertyName != null) && (this.PropertyName != string.Empty)))
                {
                    element2.SetAttribute("name", this.PropertyName);
                }
                else
                {
                    element2.SetAttribute("name", "General");
                }
                document.DocumentElement.AppendChild(element3);
                if (!this.IsSET)
                {
                    // A GET carries only the ids it asks about, under the names the GET reader uses.
                    string[,] ids = { { "Card", this.GeneralInfo.cardid }, { "Category", this.GeneralInfo.playlistid }, { "Channel", this.GeneralInfo.channelid }, { "Album", this.GeneralInfo.albumid } };
                    // Example: with only channelid 7 and albumid 9 set, the Property holds two
                    // attributes, Channel 7 then Album 9, in the order of the table above. With no
                    // ids set, the Property is empty.
                    for (int j = 0; j < 4; j++)
                    {
                        if (((ids[j, 1] == null) || (ids[j, 1] == string.Empty)))
                        {
                            continue;
                        }
                        XmlElement element7 = document.CreateElement("Attribute");
                        element7.SetAttribute("name", ids[j, 0]);
                        element7.SetAttribute("value", ids[j, 1]);
                        element2.AppendChild(element7);
                    }
                    element3.AppendChild(element2);
                    document.DocumentElement.AppendChild(element3);
                    if (((this.GeneralFileName != null) && (this.GeneralFileName != string.Empty)))
                    {
                        XmlTextWriter writer3 = new XmlTextWriter(this.GeneralFileName, Encoding.UTF8);
                        writer3.Formatting = Formatting.Indented;
                        writer3.Indentation = 4;
                        document.WriteContentTo(writer3);
                        writer3.Flush();
                        writer3.Close();
                    }
                    MemoryStream stream4 = new MemoryStream();
                    XmlTextWriter writer4 = new XmlTextWriter(stream4, Encoding.UTF8);
                    writer4.Formatting = Formatting.Indented;
                    writer4.Indentation = 4;
                    document.WriteContentTo(writer4);
                    writer4.Flush();
                    stream4.Position = 0L;
                    StreamReader reader3 = new StreamReader(stream4);
                    this.GeneralString = "";
                    this.GeneralString = reader3.ReadToEnd();
                    writer4.Close();
                    stream4.Close();
                    reader3.Dispose();
                    return;
                }
            }
            XmlElement element6 = document.CreateElement("Attribute");
            // Twenty fixed slots set the attribute order, and each is written only when its
            // GeneralInfo field is non-empty. The wire names differ from some field names:
            // playlistid goes out as Category, playlistname as CategoryName and channelsrepeat as
            // ChannelRepeat.
            for (int num = 0; num < 20; num++)
            {
                if ((num == 0))
                {
                    if (((this.GeneralInfo.playinterval == null) || (this.GeneralInfo.playinterval == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "PlayInterval");
                    element6.SetAttribute("value", this.GeneralInfo.playinterval);
                }
                else if ((num == 1))
                {
                    if (((this.GeneralInfo.brightness == null) || (this.GeneralInfo.brightness == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "Brightness");
                    element6.SetAttribute("value", this.GeneralInfo.brightness);
                }
                else if ((num == 2))
                {
                    if (((this.GeneralInfo.effect == null) || (this.GeneralInfo.effect == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "Effect");
                    element6.SetAttribute("value", this.GeneralInfo.effect);
                }
                else if ((num == 3))
                {
                    if (((this.GeneralInfo.playlistid == null) || (this.GeneralInfo.playlistid == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "Category");
                    element6.SetAttribute("value", this.GeneralInfo.playlistid);
                }
                else if ((num == 4))
                {
                    if (((this.GeneralInfo.channelid == null) || (this.GeneralInfo.channelid == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "Channel");
                    element6.SetAttribute("value", this.GeneralInfo.channelid);
                }
                else if ((num == 5))
                {
                    if (((this.GeneralInfo.albumid == null) || (this.GeneralInfo.albumid == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "Album");
                    element6.SetAttribute("value", this.GeneralInfo.albumid);
                }
                else if ((num == 6))
                {
                    if (((this.GeneralInfo.syncsize == null) || (this.GeneralInfo.syncsize == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "SyncSize");
                    element6.SetAttribute("value", this.GeneralInfo.syncsize);
                }
                else if ((num == 7))
                {
                    if (((this.GeneralInfo.language == null) || (this.GeneralInfo.language == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "Language");
                    element6.SetAttribute("value", this.GeneralInfo.language);
                }
                else if ((num == 8))
                {
                    if (((this.GeneralInfo.autorotate == null) || (this.GeneralInfo.autorotate == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "AutoRotate");
                    element6.SetAttribute("value", this.GeneralInfo.autorotate);
                }
                else if ((num == 9))
                {
                    if (((this.GeneralInfo.zoomfit == null) || (this.GeneralInfo.zoomfit == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "ZoomFit");
                    element6.SetAttribute("value", this.GeneralInfo.zoomfit);
                }
                else if ((num == 10))
                {
                    if (((this.GeneralInfo.channelinterval == null) || (this.GeneralInfo.channelinterval == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "ChannelInterval");
                    element6.SetAttribute("value", this.GeneralInfo.channelinterval);
                }
                else if ((num == 11))
                {
                    if (((this.GeneralInfo.channelsrepeat == null) || (this.GeneralInfo.channelsrepeat == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "ChannelRepeat");
                    element6.SetAttribute("value", this.GeneralInfo.channelsrepeat);
                }
                else if ((num == 12))
                {
                    if (((this.GeneralInfo.zoomfillin == null) || (this.GeneralInfo.zoomfillin == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "ZoomFillin");
                    element6.SetAttribute("value", this.GeneralInfo.zoomfillin);
                }
                else if ((num == 13))
                {
                    if (((this.GeneralInfo.zoomstatus == null) || (this.GeneralInfo.zoomstatus == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "ZoomStatus");
                    element6.SetAttribute("value", this.GeneralInfo.zoomstatus);
                }
                else if ((num == 14))
                {
                    if (((this.GeneralInfo.playlistname == null) || (this.GeneralInfo.playlistname == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "CategoryName");
                    element6.SetAttribute("value", this.GeneralInfo.playlistname);
                }
                else if ((num == 15))
                {
                    if (((this.GeneralInfo.channelname == null) || (this.GeneralInfo.channelname == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "ChannelName");
                    element6.SetAttribute("value", this.GeneralInfo.channelname);
                }
                else if ((num == 16))
                {
                    if (((this.GeneralInfo.albumname == null) || (this.GeneralInfo.albumname == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "AlbumName");
                    element6.SetAttribute("value", this.GeneralInfo.albumname);
                }
                else if ((num == 17))
                {
                    if (((this.GeneralInfo.dateFormat == null) || (this.GeneralInfo.dateFormat == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "DateFormat");
                    element6.SetAttribute("value", this.GeneralInfo.dateFormat);
                }
                else if ((num == 18))
                {
                    if (((this.GeneralInfo.timeFormat == null) || (this.GeneralInfo.timeFormat == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "TimeFormat");
                    element6.SetAttribute("value", this.GeneralInfo.timeFormat);
                }
                else if ((num == 19))
                {
                    if (((this.GeneralInfo.showmode == null) || (this.GeneralInfo.showmode == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "ShowMode");
                    element6.SetAttribute("value", this.GeneralInfo.showmode);
                }
                if ((element6.InnerXml.IndexOf("&#") != -1))
                {
                    element6.InnerXml = this.ParseXMLIllegalChar(element6.InnerXml);
                }
                if ((this.IsResponse || this.IsCommand))
                {
                    element2.AppendChild(element6);
                }
                else
                {
                    document.DocumentElement.AppendChild(element6);
                }
            }
            if (this.IsResponse)
            {
                newChild.AppendChild(element2);
                document.DocumentElement.AppendChild(newChild);
            }
            else if (this.IsCommand)
            {
                element3.AppendChild(element2);
                document.DocumentElement.AppendChild(element3);
            }
            if (((this.GeneralFileName != null) && (this.GeneralFileName != string.Empty)))
            {
                XmlTextWriter writer5 = new XmlTextWriter(this.GeneralFileName, Encoding.UTF8);
                writer5.Formatting = Formatting.Indented;
                writer5.Indentation = 4;
                document.WriteContentTo(writer5);
                writer5.Flush();
                writer5.Close();
            }
            MemoryStream stream6 = new MemoryStream();
            XmlTextWriter writer6 = new XmlTextWriter(stream6, Encoding.UTF8);
            writer6.Formatting = Formatting.Indented;
            writer6.Indentation = 4;
            document.WriteContentTo(writer6);
            writer6.Flush();
            stream6.Position = 0L;
            StreamReader reader4 = new StreamReader(stream6);
            this.GeneralString = "";
            this.GeneralString = reader4.ReadToEnd();
            writer6.Close();
            stream6.Close();
            reader4.Dispose();
        }

        /// <summary>
        /// Loads the general message into XMLContent, which is reset first. An empty or invalid
        /// message makes Deserialize throw; the error is swallowed, and XMLContent stays empty.
        /// </summary>
        private void _ReadGeneralXML()
        {
            this.XMLContent = new XMLContent();
            XmlSerializer serializer = new XmlSerializer(typeof(XMLContent));
            string text = string.Empty;
            try
            {
                if (((this.GeneralFileName != null) && (this.GeneralFileName != string.Empty)))
                {
                    text = this.ReadXML(this.GeneralFileName);
                }
                else
                {
                    text = this.GeneralString;
                }
                this.GeneralString = text;
            }
            catch (Exception exception)
            {
                Console.WriteLine("GeneralXML Read Exception msg:" + exception.Message);
            }
            try
            {
                StringReader reader = new StringReader(text);
                this.XMLContent = (XMLContent)serializer.Deserialize(reader);
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Maps attribute names to XMLGeneralInfo fields by exact, case-sensitive match. A repeated
        /// name keeps its last value, and unknown names are ignored. It reads some names the
        /// general writer never emits, such as AutoTimeSync, Size and FileList. It ignores some
        /// that the writer does emit: Category, Channel, Album, SyncSize, CategoryName, ChannelName
        /// and AlbumName.
        /// </summary>
        private XMLGeneralInfo ParseAttributeArray(XMLGeneralInfo[] generalinfo)
        {
            XMLGeneralInfo info = new XMLGeneralInfo();
            foreach (XMLGeneralInfo info2 in generalinfo)
            {
                if ((info2.name == "PlayInterval"))
                {
                    info.playinterval = info2.content;
                }
                else if ((info2.name == "Brightness"))
                {
                    info.brightness = info2.content;
                }
                else if ((info2.name == "Effect"))
                {
                    info.effect = info2.content;
                }
                else if ((info2.name == "ChannelInterval"))
                {
                    info.channelinterval = info2.content;
                }
                else if ((info2.name == "ChannelRepeat"))
                {
                    info.channelsrepeat = info2.content;
                }
                else if ((info2.name == "Language"))
                {
                    info.language = info2.content;
                }
                else if ((info2.name == "AutoRotate"))
                {
                    info.autorotate = info2.content;
                }
                else if ((info2.name == "ZoomFit"))
                {
                    info.zoomfit = info2.content;
                }
                else if ((info2.name == "AutoTimeSync"))
                {
                    info.autotimesync = info2.content;
                }
                else if ((info2.name == "ZoomFillin"))
                {
                    info.zoomfillin = info2.content;
                }
                else if ((info2.name == "ZoomStatus"))
                {
                    info.zoomstatus = info2.content;
                }
                else if ((info2.name == "Size"))
                {
                    info.gallerysize = info2.content;
                }
                else if ((info2.name == "ShowDateInformation"))
                {
                    info.showdateinformation = info2.content;
                }
                else if ((info2.name == "ChannelGuid"))
                {
                    info.deletechannelguid = info2.content;
                }
                else if ((info2.name == "AlbumGuid"))
                {
                    info.deletealbumguid = info2.content;
                }
                else if ((info2.name == "ErrorCode"))
                {
                    info.deleteerrorcode = info2.content;
                }
                else if ((info2.name == "FileList"))
                {
                    info.filelist = info2.content;
                }
                else if ((info2.name == "DateFormat"))
                {
                    info.dateFormat = info2.content;
                }
                else if ((info2.name == "TimeFormat"))
                {
                    info.timeFormat = info2.content;
                }
                else if ((info2.name == "ShowMode"))
                {
                    info.showmode = info2.content;
                }
            }
            return info;
        }

        /// <summary>
        /// For GET commands only the Card, Category, Channel and Album attributes are read, into
        /// the id fields. Anything else is ignored.
        /// </summary>
        private XMLGeneralInfo ParseGETAttributeArray(XMLGeneralInfo[] generalinfo)
        {
            XMLGeneralInfo info = new XMLGeneralInfo();
            foreach (XMLGeneralInfo info2 in generalinfo)
            {
                if ((info2.name == "Card"))
                {
                    info.cardid = info2.content;
                }
                else if ((info2.name == "Category"))
                {
                    info.playlistid = info2.content;
                }
                else if ((info2.name == "Channel"))
                {
                    info.channelid = info2.content;
                }
                else if ((info2.name == "Album"))
                {
                    info.albumid = info2.content;
                }
            }
            return info;
        }

        /// <summary>
        /// Reads the playlist message, then returns the first non-empty source: playlists at the
        /// top level of XMLContent, or else those in the Response's Property. The Command's
        /// Property is tried only when there is no Response at all. The result is a new list, so
        /// adding to it or clearing it does not change XMLContent.
        /// </summary>
        public List<XMLPlaylistInfo> GetPlaylistCollection()
        {
            List<XMLPlaylistInfo> list = new List<XMLPlaylistInfo>();
            this._ReadPlaylistXML();
            if (((this.XMLContent.Playlistinfos != null) && (this.XMLContent.Playlistinfos.Length > 0)))
            {
                list.AddRange(this.XMLContent.Playlistinfos);
                return list;
            }
            if ((this.XMLContent.response != null))
            {
                if (((this.XMLContent.response.propertyInfo != null) && (this.XMLContent.response.propertyInfo.Playlistinfos.Length > 0)))
                {
                    list.AddRange(this.XMLContent.response.propertyInfo.Playlistinfos);
                    return list;
                }
            }
            else if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)) && (this.XMLContent.command.propertyInfo.Playlistinfos.Length > 0))
            {
                list.AddRange(this.XMLContent.command.propertyInfo.Playlistinfos);
            }
            return list;
        }

        /// <summary>
        /// Writes PlaylistString, and the file when PlaylistFileName is set, from PlaylistInfoList
        /// and the header fields. It then resets the flags and ids, so each call needs them set
        /// again.
        /// </summary>
        public void SetPlaylistCollection()
        {
            this._WritePlaylistXML();
            this._FinishXML();
        }

        /// <summary>
        /// Uses the same source order as GetPlaylistCollection, for channels. A file read error
        /// raised by _ReadChannelXML reaches the caller; the catch here only passes it on.
        /// </summary>
        public List<XMLChannelInfo> GetChannelCollection()
        {
            List<XMLChannelInfo> list = new List<XMLChannelInfo>();
            try
            {
                this._ReadChannelXML();
            }
            catch (Exception exception)
            {
                throw exception;
            }
            if (((this.XMLContent.Channelinfos != null) && (this.XMLContent.Channelinfos.Length > 0)))
            {
                list.AddRange(this.XMLContent.Channelinfos);
                return list;
            }
            if ((this.XMLContent.response != null))
            {
                if (((this.XMLContent.response.propertyInfo != null) && (this.XMLContent.response.propertyInfo.Channelinfos.Length > 0)))
                {
                    list.AddRange(this.XMLContent.response.propertyInfo.Channelinfos);
                    return list;
                }
            }
            else if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)) && (this.XMLContent.command.propertyInfo.Channelinfos.Length > 0))
            {
                list.AddRange(this.XMLContent.command.propertyInfo.Channelinfos);
            }
            return list;
        }

        /// <summary>
        /// Writes the channel message from ChannelInfoList and the header fields, then resets the
        /// flags and ids.
        /// </summary>
        public void SetChannelCollection()
        {
            this._WriteChannelXML();
            this._FinishXML();
        }

        /// <summary>
        /// Unlike the playlist and channel getters, this one tries the Command's albums whenever
        /// the Response gave none, even when a Response element exists. The result is a new list,
        /// built from the first non-empty source.
        /// </summary>
        public List<XMLAlbumInfo> GetAlbumCollection()
        {
            List<XMLAlbumInfo> list = new List<XMLAlbumInfo>();
            this._ReadAlbumXML();
            if ((this.XMLContent.Albuminfos.Length > 0))
            {
                list.AddRange(this.XMLContent.Albuminfos);
                return list;
            }
            if (((this.XMLContent.response != null) && (this.XMLContent.response.propertyInfo != null) && (this.XMLContent.response.propertyInfo.Albuminfos.Length > 0)))
            {
                list.AddRange(this.XMLContent.response.propertyInfo.Albuminfos);
                return list;
            }
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null) && (this.XMLContent.command.propertyInfo.Albuminfos.Length > 0)))
            {
                list.AddRange(this.XMLContent.command.propertyInfo.Albuminfos);
            }
            return list;
        }

        /// <summary>
        /// Writes the album message from AlbumInfoList and the header fields, then resets the flags
        /// and ids.
        /// </summary>
        public void SetAlbumCollection()
        {
            this._WriteAlbumXML();
            this._FinishXML();
        }

        /// <summary>
        /// Follows the album getter's order: top level first, then the Response's Property, then
        /// the Command's Property. The result is a new list.
        /// </summary>
        public List<XMLPhotoInfo> GetPhotoCollection()
        {
            List<XMLPhotoInfo> list = new List<XMLPhotoInfo>();
            this._ReadPhotoXML();
            if ((this.XMLContent.Photoinfos.Length > 0))
            {
                list.AddRange(this.XMLContent.Photoinfos);
                return list;
            }
            if (((this.XMLContent.response != null) && (this.XMLContent.response.propertyInfo != null) && (this.XMLContent.response.propertyInfo.Photoinfos.Length > 0)))
            {
                list.AddRange(this.XMLContent.response.propertyInfo.Photoinfos);
                return list;
            }
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null) && (this.XMLContent.command.propertyInfo.Photoinfos.Length > 0)))
            {
                list.AddRange(this.XMLContent.command.propertyInfo.Photoinfos);
            }
            return list;
        }

        /// <summary>
        /// Writes the photo message from PhotoInfoList and the header fields, then resets the flags
        /// and ids.
        /// </summary>
        public void SetPhotoCollection()
        {
            this._WritePhotoXML();
            this._FinishXML();
        }

        /// <summary>
        /// Reads from the XMLContent left by the last Get call. After a playlist, channel, album or
        /// photo write that object has been reset, so this returns empty until the next read.
        /// </summary>
        public string GetResponseID()
        {
            if ((this.XMLContent.response != null))
            {
                return this.XMLContent.response.responseid;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the status attribute as parsed from the last message; the writers here set it to
        /// OK or FAILED. Returns empty when the last message had no Response.
        /// </summary>
        public string GetResponseStatus()
        {
            if ((this.XMLContent.response != null))
            {
                return this.XMLContent.response.responsestatus;
            }
            return string.Empty;
        }

        /// <summary>
        /// Prefers the Response's Property name and falls back to the Command's. Returns empty when
        /// neither is present.
        /// </summary>
        public string GetPropertyName()
        {
            if (((this.XMLContent.response != null) && (this.XMLContent.response.propertyInfo != null)))
            {
                return this.XMLContent.response.propertyInfo.propertyname;
            }
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)))
            {
                return this.XMLContent.command.propertyInfo.propertyname;
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads errorcode from the Response's Property. The general writer nests ErrorCode there,
        /// while the other writers place it beside the Response under PFP.
        /// </summary>
        public string GetResponseErrorCode()
        {
            if (((this.XMLContent != null) && (this.XMLContent.response != null)) && (this.XMLContent.response.propertyInfo != null))
            {
                return this.XMLContent.response.propertyInfo.errorcode;
            }
            return string.Empty;
        }

        /// <summary>
        /// Looks in the same place as GetResponseErrorCode, for the error message.
        /// </summary>
        public string GetResponseErrorMessage()
        {
            if (((this.XMLContent != null) && (this.XMLContent.response != null)) && (this.XMLContent.response.propertyInfo != null))
            {
                return this.XMLContent.response.propertyInfo.errormsg;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the id of the last parsed Command, or empty when the last message had none.
        /// </summary>
        public string GetCommandID()
        {
            if ((this.XMLContent.command != null))
            {
                return this.XMLContent.command.cmdid;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the type text as parsed. The setting getters compare it with SET exactly and
        /// treat any other value, including empty, as GET.
        /// </summary>
        public string GetCommandType()
        {
            if ((this.XMLContent.command != null))
            {
                return this.XMLContent.command.cmdtype;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike GetPropertyName, this looks only at the Command and ignores any Response.
        /// </summary>
        public string GetCommandPropertyName()
        {
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)))
            {
                return this.XMLContent.command.propertyInfo.propertyname;
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the content of the first Attribute named Category in the Command's Property, the
        /// name the general GET writer uses for the playlist id. Returns empty when there is no
        /// Command, no Property or no such attribute.
        /// </summary>
        public string GetCommandPlaylistGUID()
        {
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)))
            {
                foreach (XMLGeneralInfo info in this.XMLContent.command.propertyInfo.Attribute)
                {
                    if ((info.name == "Category"))
                    {
                        return info.content;
                    }
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same lookup as GetCommandPlaylistGUID, for the first attribute named Channel.
        /// </summary>
        public string GetCommandChannelGUID()
        {
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)))
            {
                foreach (XMLGeneralInfo info in this.XMLContent.command.propertyInfo.Attribute)
                {
                    if ((info.name == "Channel"))
                    {
                        return info.content;
                    }
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same lookup, for the first attribute named Album.
        /// </summary>
        public string GetCommandAlbumGUID()
        {
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)))
            {
                foreach (XMLGeneralInfo info in this.XMLContent.command.propertyInfo.Attribute)
                {
                    if ((info.name == "Album"))
                    {
                        return info.content;
                    }
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same lookup, for the first attribute named Photo.
        /// </summary>
        public string GetCommandPhotoGUID()
        {
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)))
            {
                foreach (XMLGeneralInfo info in this.XMLContent.command.propertyInfo.Attribute)
                {
                    if ((info.name == "Photo"))
                    {
                        return info.content;
                    }
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Uses the same lookup, for the first attribute named Card. For a card GET built here, the
        /// value is the card name that _WriteCardXML put there.
        /// </summary>
        public string GetCommandCardGUID()
        {
            if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null)))
            {
                foreach (XMLGeneralInfo info in this.XMLContent.command.propertyInfo.Attribute)
                {
                    if ((info.name == "Card"))
                    {
                        return info.content;
                    }
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the general message from GeneralInfo, PropertyName and the header fields, then
        /// resets the flags and ids.
        /// </summary>
        public void SetGeneralSetting()
        {
            this._WriteGeneralXML();
            this._FinishXML();
        }

        /// <summary>
        /// Reads the general message and parses its attributes, with a Response's Property taking
        /// precedence. A Command of type exactly SET gets the full parse, and any other type gets
        /// only the id fields. With no attributes anywhere, a fresh empty XMLGeneralInfo is
        /// returned.
        /// </summary>
        public XMLGeneralInfo GetGeneralSetting()
        {
            XMLGeneralInfo info = new XMLGeneralInfo();
            this._ReadGeneralXML();
            if (((this.XMLContent.response != null) && (this.XMLContent.response.propertyInfo != null) && (this.XMLContent.response.propertyInfo.Attribute.Length > 0)))
            {
                info = this.ParseAttributeArray(this.XMLContent.response.propertyInfo.Attribute);
            }
            else if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null) && (this.XMLContent.command.propertyInfo.Attribute.Length > 0)))
            {
                if ((this.XMLContent.command.cmdtype == "SET"))
                {
                    info = this.ParseAttributeArray(this.XMLContent.command.propertyInfo.Attribute);
                }
                else
                {
                    info = this.ParseGETAttributeArray(this.XMLContent.command.propertyInfo.Attribute);
                }
            }
            return info;
        }

        /// <summary>
        /// Writes the device message from DeviceInfo and the header fields, then resets the flags
        /// and ids.
        /// </summary>
        public void SetDeviceSetting()
        {
            this._WriteDeviceXML();
            this._FinishXML();
        }

        /// <summary>
        /// Uses the same selection as GetGeneralSetting, with the device parsers: the Response
        /// first, then a SET or GET Command.
        /// </summary>
        public XMLDeviceInfo GetDeviceSetting()
        {
            XMLDeviceInfo info = new XMLDeviceInfo();
            this._ReadDeviceXML();
            if (((this.XMLContent.response != null) && (this.XMLContent.response.propertyInfo != null) && (this.XMLContent.response.propertyInfo.Attribute.Length > 0)))
            {
                info = this.ParseDeviceAttributeArray(this.XMLContent.response.propertyInfo.Attribute);
            }
            else if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null) && (this.XMLContent.command.propertyInfo.Attribute.Length > 0)))
            {
                if ((this.XMLContent.command.cmdtype == "SET"))
                {
                    info = this.ParseDeviceAttributeArray(this.XMLContent.command.propertyInfo.Attribute);
                }
                else
                {
                    info = this.ParseGETDeviceAttributeArray(this.XMLContent.command.propertyInfo.Attribute);
                }
            }
            return info;
        }

        /// <summary>
        /// Writes the card message from CardInfo and the header fields, then resets the flags and
        /// ids.
        /// </summary>
        public void SetCardSetting()
        {
            this._WriteCardXML();
            this._FinishXML();
        }

        /// <summary>
        /// Uses the same selection as GetGeneralSetting, with the card parsers. For a GET, only the
        /// id fields of the result are filled.
        /// </summary>
        public XMLCardInfo GetCardSetting()
        {
            XMLCardInfo info = new XMLCardInfo();
            this._ReadCardXML();
            if (((this.XMLContent.response != null) && (this.XMLContent.response.propertyInfo != null) && (this.XMLContent.response.propertyInfo.Attribute.Length > 0)))
            {
                info = this.ParseCardAttributeArray(this.XMLContent.response.propertyInfo.Attribute);
            }
            else if (((this.XMLContent.command != null) && (this.XMLContent.command.propertyInfo != null) && (this.XMLContent.command.propertyInfo.Attribute.Length > 0)))
            {
                if ((this.XMLContent.command.cmdtype == "SET"))
                {
                    info = this.ParseCardAttributeArray(this.XMLContent.command.propertyInfo.Attribute);
                }
                else
                {
                    info = this.ParseGETCardAttributeArray(this.XMLContent.command.propertyInfo.Attribute);
                }
            }
            return info;
        }

        /// <summary>
        /// Returns the header fields to their defaults after each Set call, so one message's flags
        /// and ids do not carry into the next. File names, PropertyName, the info records and the
        /// string fields are kept.
        /// </summary>
        private void _FinishXML()
        {
            this.IsCommand = false;
            this.IsResponse = false;
            this.IsResponseStatusOK = true;
            this.IsSET = false;
            this.Response_ID = "";
            this.ResponseErrorCode = "";
            this.ResponseErrorMsg = "";
            this.Command_ID = "";
        }

        // Properties
        public static DFXMLModule Instance
        {
            // Creates the shared object on first access and returns that same object on every
            // later call.
            get
            {
                if ((_instance == null))
                {
                    _instance = new DFXMLModule();
                }
                return _instance;
            }
        }

        /// <summary>
        /// A second shared object, created the same way. Its fields, including XMLContent and the
        /// string fields, are separate from those of Instance.
        /// </summary>
        public static DFXMLModule Instance2
        {
            get
            {
                if ((_instance2 == null))
                {
                    _instance2 = new DFXMLModule();
                }
                return _instance2;
            }
        }


        private void _InitDeviceXML()
        {
        }

        /// <summary>
        /// Builds a Device message from DeviceInfo as Attribute pairs, in the order DeviceType,
        /// DeviceName, DeviceDescription, IPAddress and PhotoLibLocation. These are followed by one
        /// Card attribute per entry of the card list. A device GET sends an empty Device Property.
        /// </summary>
        private void _WriteDeviceXML()
        {
            this._InitDeviceXML();
            XmlDocument document = new XmlDocument();
            document.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?><PFP></PFP>");
            XmlElement newChild = document.CreateElement("Response");
            XmlElement element2 = document.CreateElement("Property");
            XmlElement element3 = document.CreateElement("Command");
            XmlElement element4 = document.CreateElement("ErrorCode");
            XmlElement element5 = document.CreateElement("ErrorMessage");
            if (this.IsResponse)
            {
                if (((this.Response_ID != null) && (this.Response_ID != string.Empty)))
                {
                    newChild.SetAttribute("id", this.Response_ID);
                    newChild.SetAttribute("status", "OK");
                    if (!this.IsResponseStatusOK)
                    {
                        newChild.SetAttribute("status", "FAILED");
                    }
                    element2.SetAttribute("name", "Device");
                    document.DocumentElement.AppendChild(newChild);
                    if (!this.IsResponseStatusOK)
                    {
                        element4.InnerText = this.ResponseErrorCode;
                        element5.InnerText = this.ResponseErrorMsg;
                        document.DocumentElement.AppendChild(element4);
                        document.DocumentElement.AppendChild(element5);
                        MemoryStream stream2 = new MemoryStream();
                        XmlTextWriter writer2 = new XmlTextWriter(stream2, Encoding.UTF8);
                        writer2.Formatting = Formatting.Indented;
                        writer2.Indentation = 4;
                        document.WriteContentTo(writer2);
                        writer2.Flush();
                        stream2.Position = 0L;
                        StreamReader reader2 = new StreamReader(stream2);
                        this.DeviceString = "";
                        this.DeviceString = reader2.ReadToEnd();
                        writer2.Close();
                        stream2.Close();
                        reader2.Dispose();
                        return;
                    }
                }
            }
            else if ((this.IsCommand && (this.Command_ID != null)) && (this.Command_ID != string.Empty))
            {
                element3.SetAttribute("id", this.Command_ID);
                if (this.IsSET)
                {
                    element3.SetAttribute("type", "SET");
                }
                else
                {
                    element3.SetAttribute("type", "GET");
                }
                element2.SetAttribute("name", "Device");
                document.DocumentElement.AppendChild(element3);
                if (!this.IsSET)
                {
                    element3.AppendChild(element2);
                    document.DocumentElement.AppendChild(element3);
                    if (((this.DeviceFileName != null) && (this.DeviceFileName != string.Empty)))
                    {
                        XmlTextWriter writer3 = new XmlTextWriter(this.DeviceFileName, Encoding.UTF8);
                        writer3.Formatting = Formatting.Indented;
                        writer3.Indentation = 4;
                        document.WriteContentTo(writer3);
                        writer3.Flush();
                        writer3.Close();
                    }
                    MemoryStream stream4 = new MemoryStream();
                    XmlTextWriter writer4 = new XmlTextWriter(stream4, Encoding.UTF8);
                    writer4.Formatting = Formatting.Indented;
                    writer4.Indentation = 4;
                    document.WriteContentTo(writer4);
                    writer4.Flush();
                    stream4.Position = 0L;
                    StreamReader reader3 = new StreamReader(stream4);
                    this.DeviceString = "";
                    this.DeviceString = reader3.ReadToEnd();
                    writer4.Close();
                    stream4.Close();
                    reader3.Dispose();
                    return;
                }
            }
            XmlElement element6 = document.CreateElement("Attribute");
            for (int i = 0; (i < 6); i++)
            {
                if ((i == 0))
                {
                    if (((this.DeviceInfo.devicetype == null) || (this.DeviceInfo.devicetype == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "DeviceType");
                    element6.SetAttribute("value", this.DeviceInfo.devicetype);
                }
                else if ((i == 1))
                {
                    if (((this.DeviceInfo.devicename == null) || (this.DeviceInfo.devicename == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "DeviceName");
                    element6.SetAttribute("value", this.DeviceInfo.devicename);
                }
                else if ((i == 2))
                {
                    if (((this.DeviceInfo.devicedescription == null) || (this.DeviceInfo.devicedescription == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "DeviceDescription");
                    element6.SetAttribute("value", this.DeviceInfo.devicedescription);
                }
                else if ((i == 3))
                {
                    if (((this.DeviceInfo.ipaddress == null) || (this.DeviceInfo.ipaddress == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "IPAddress");
                    element6.SetAttribute("value", this.DeviceInfo.ipaddress);
                }
                else if ((i == 4))
                {
                    if (((this.DeviceInfo.photoliblocation == null) || (this.DeviceInfo.photoliblocation == string.Empty)))
                    {
                        continue;
                    }
                    element6 = document.CreateElement("Attribute");
                    element6.SetAttribute("name", "PhotoLibLocation");
                    element6.SetAttribute("value", this.DeviceInfo.photoliblocation);
                }
                else if ((i == 5))
                {
                    if (((this.DeviceInfo.card == null) || (this.DeviceInfo.card.Count == 0)))
                    {
                        continue;
                    }
                    // As in the card writer, each card is appended inside this loop, and the last
                    // one is appended again below. That second append moves the node in place
                    // rather than copying it.
                    foreach (string str in this.DeviceInfo.card)
                    {
                        element6 = document.CreateElement("Attribute");
                        element6.SetAttribute("name", "Card");
                        element6.SetAttribute("value", str);
                        if ((this.IsResponse || this.IsCommand))
                        {
                            element2.AppendChild(element6);
                        }
                        else
                        {
                            document.DocumentElement.AppendChild(element6);
                        }
                    }
                }
                if ((element6.InnerXml.IndexOf("&#") != -1))
                {
                    element6.InnerXml = this.ParseXMLIllegalChar(element6.InnerXml);
                }
                if ((this.IsResponse || this.IsCommand))
                {
                    element2.AppendChild(element6);
                }
                else
                {
                    document.DocumentElement.AppendChild(element6);
                }
            }
            if (this.IsResponse)
            {
                newChild.AppendChild(element2);
                document.DocumentElement.AppendChild(newChild);
            }
            else if (this.IsCommand)
            {
                element3.AppendChild(element2);
                document.DocumentElement.AppendChild(element3);
            }
            if (((this.DeviceFileName != null) && (this.DeviceFileName != string.Empty)))
            {
                XmlTextWriter writer5 = new XmlTextWriter(this.DeviceFileName, Encoding.UTF8);
                writer5.Formatting = Formatting.Indented;
                writer5.Indentation = 4;
                document.WriteContentTo(writer5);
                writer5.Flush();
                writer5.Close();
            }
            MemoryStream stream6 = new MemoryStream();
            XmlTextWriter writer6 = new XmlTextWriter(stream6, Encoding.UTF8);
            writer6.Formatting = Formatting.Indented;
            writer6.Indentation = 4;
            document.WriteContentTo(writer6);
            writer6.Flush();
            stream6.Position = 0L;
            StreamReader reader4 = new StreamReader(stream6);
            this.DeviceString = "";
            this.DeviceString = reader4.ReadToEnd();
            writer6.Close();
            stream6.Close();
            reader4.Dispose();
        }

        /// <summary>
        /// Loads the device message into XMLContent, which is reset first. An empty or invalid
        /// message makes Deserialize throw; the error is swallowed, and XMLContent stays empty.
        /// </summary>
        private void _ReadDeviceXML()
        {
            this.XMLContent = new XMLContent();
            XmlSerializer serializer = new XmlSerializer(typeof(XMLContent));
            string text = string.Empty;
            try
            {
                if (((this.DeviceFileName != null) && (this.DeviceFileName != string.Empty)))
                {
                    text = this.ReadXML(this.DeviceFileName);
                }
                else
                {
                    text = this.DeviceString;
                }
                this.DeviceString = text;
            }
            catch (Exception exception)
            {
                Console.WriteLine("DeviceXML Read Exception msg:" + exception.Message);
            }
            try
            {
                StringReader reader = new StringReader(text);
                this.XMLContent = (XMLContent)serializer.Deserialize(reader);
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Maps device attribute names to fields. Every Card value is added to the card list in
        /// order, while other repeated names keep their last value. Resolution, Angle and
        /// FirmwareVersion are read here, although the device writer never emits them.
        /// </summary>
        private XMLDeviceInfo ParseDeviceAttributeArray(XMLGeneralInfo[] generalinfo)
        {
            XMLDeviceInfo info = new XMLDeviceInfo();
            for (int i = 0; (i < generalinfo.Length); i++)
            {
                if ((generalinfo[i].name == "DeviceType"))
                {
                    info.devicetype = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "DeviceName"))
                {
                    info.devicename = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Resolution"))
                {
                    info.deviceresolution = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Angle"))
                {
                    info.deviceangle = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "DeviceDescription"))
                {
                    info.devicedescription = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "DeviceDescription"))
                {
                    info.devicedescription = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "IPAddress"))
                {
                    info.ipaddress = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "PhotoLibLocation"))
                {
                    info.photoliblocation = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Card"))
                {
                    info.card.Add(generalinfo[i].content);
                }
                else if ((generalinfo[i].name == "FirmwareVersion"))
                {
                    info.firmwareversion = generalinfo[i].content;
                }
            }
            return info;
        }

        /// <summary>
        /// Reads the ids of a device GET, keeping the last value for each name. The playlist id
        /// comes from an attribute named Playlist, not Category as in the general GET.
        /// </summary>
        private XMLDeviceInfo ParseGETDeviceAttributeArray(XMLGeneralInfo[] generalinfo)
        {
            XMLDeviceInfo info = new XMLDeviceInfo();
            for (int i = 0; (i < generalinfo.Length); i++)
            {
                if ((generalinfo[i].name == "Card"))
                {
                    info.cardid = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Playlist"))
                {
                    info.playlistid = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Channel"))
                {
                    info.channelid = generalinfo[i].content;
                }
                else if ((generalinfo[i].name == "Album"))
                {
                    info.albumid = generalinfo[i].content;
                }
            }
            return info;
        }
    }
}
