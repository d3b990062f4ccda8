/*
 * Parses one XML message from a frame and acts on it according to whether it is a command or a
 * response, its type and its property name. The frame key and XML text come from the single entry
 * in the incoming hashtable, and a fresh DFXMLModule parses them. GET and SET commands are
 * forwarded to the terminal through SendMsgExToDFTM and SendMsgToDFTM. OK and FAILED replies
 * update per-frame tables shared with the rest of the class, such as device info, pending card and
 * channel commands, sync threads and their status. They also drive a request chain: a Device reply
 * asks for the first card, a Card reply may ask for the next card or the channel list, and once
 * nothing is pending for the frame the collected device info is passed on.
 */
namespace DigitalFrameServer
{
    using DigitalFrame.MessageDefine;
    using DigitalFrame.StructureDefine;
    using DigitalFrame.XMLModule;
    using DigitalFrameTerminal;
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Security.Policy;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Forms;

    public partial class DigitalFrameServer : System.Windows.Forms.Form
    {
        /// <summary>
        /// The key is cast to the frame identifier and the value to the XML text; a non-string key
        /// or value makes the cast throw InvalidCastException. The loop keeps overwriting both, so
        /// only the entry enumerated last is used. An empty hashtable leaves both as empty strings,
        /// and parsing still runs on that text.
        /// </summary>
        private void ParseXML(System.Collections.Hashtable hash)
        {
            // A new module is created on every call, so parser state such as command IDs and
            // property names never carries over from a previous message.
            DigitalFrame.XMLModule.DFXMLModule dfxmlModule = new DigitalFrame.XMLModule.DFXMLModule();
            string key = string.Empty;
            string value = string.Empty;
            string messageId = string.Empty;
            string propertyName = string.Empty;
            string messageType = string.Empty;
            string playlistGuid = string.Empty;
            List<DigitalFrame.XMLModule.XMLChannelInfo> channelList = new List<DigitalFrame.XMLModule.XMLChannelInfo>();
            List<XMLAlbumInfo> albumList = new List<XMLAlbumInfo>();
            DigitalFrame.XMLModule.XMLGeneralInfo generalInfo = new DigitalFrame.XMLModule.XMLGeneralInfo();
            DigitalFrame.XMLModule.XMLDeviceInfo deviceSetting = new DigitalFrame.XMLModule.XMLDeviceInfo();
            DigitalFrame.XMLModule.XMLCardInfo cardSetting = new DigitalFrame.XMLModule.XMLCardInfo();
            List<DigitalFrame.XMLModule.XMLChannelInfo> cardChannelList = new List<DigitalFrame.XMLModule.XMLChannelInfo>();
            string id = "";
            string albumGuid = "";
            foreach (DictionaryEntry entry in hash)
            {
                key = (string)entry.Key;
                value = (string)entry.Value;
            }
            // The received text is loaded as the general string and GetGeneralSetting runs before
            // any of the ID getters below read from the module.
            dfxmlModule.GeneralFileName = "";
            dfxmlModule.GeneralString = value;
            dfxmlModule.GetGeneralSetting();
            // A message counts as a command when it has a command ID. If that ID is null or empty,
            // the flags flip and the response ID is read instead. For example, a reply that
            // carries only a response ID ends with IsResponse true, and messageId holds that
            // response ID.
            messageId = dfxmlModule.GetCommandID();
            dfxmlModule.IsCommand = true;
            dfxmlModule.IsResponse = false;
            if ((messageId == "") || (messageId == null))
            {
                dfxmlModule.IsCommand = false;
                dfxmlModule.IsResponse = true;
                messageId = dfxmlModule.GetResponseID();
            }
            // For commands, messageType is the command type (GET or SET) and id receives the
            // channel GUID. For responses, messageType is the response status (OK, FAILED or
            // FAIL), and id, playlistGuid and albumGuid stay empty.
            if (!dfxmlModule.IsResponse)
            {
                if (dfxmlModule.IsCommand)
                {
                    propertyName = dfxmlModule.GetCommandPropertyName();
                    messageType = dfxmlModule.GetCommandType();
                    playlistGuid = dfxmlModule.GetCommandPlaylistGUID();
                    id = dfxmlModule.GetCommandChannelGUID();
                    albumGuid = dfxmlModule.GetCommandAlbumGUID();
                }
            }
            else
            {
                propertyName = dfxmlModule.GetPropertyName();
                messageType = dfxmlModule.GetResponseStatus();
            }

            // 处理GET命令
            if (messageType == "GET")
            {
                if (propertyName == "Channels")
                {
                    // The Channels request carries playlistGuid as its data, so the terminal can
                    // answer for a specific playlist.
                    SendMsgExToDFTM.Invoke(0x8001, playlistGuid, 0x812e, key, messageId, null);
                    return;
                }
                if (propertyName == "Albums")
                {
                    // The argument order here differs from the other GET cases. An empty hashtable
                    // is the data, the channel GUID (id) takes the slot where the others pass
                    // messageId, and messageId comes last.
                    SendMsgExToDFTM.Invoke(0x809a, new System.Collections.Hashtable(), 0x812e, key, id, messageId);
                    return;
                }
                if (propertyName == "Categories")
                {
                    SendMsgExToDFTM.Invoke(0x80a5, null, 0x812e, key, messageId, null);
                    return;
                }
                if (propertyName == "Playing")
                {
                    SendMsgExToDFTM.Invoke(0x80a8, null, 0x812e, key, messageId, null);
                    return;
                }
                if (propertyName == "General")
                {
                    SendMsgExToDFTM.Invoke(0x8005, null, 0x812e, key, messageId, null);
                }
                return;
            }

            // 处理SET命令和OK响应
            if (messageType == "SET")
            {
                // A parse failure of the channel collection is swallowed, which leaves the empty
                // list and leads to the early return. Only the first channel is read. Its GUID is
                // trimmed and lower-cased, so " AB12 " becomes "ab12".
                if (propertyName == "Channels")
                {
                    DigitalFrame.StructureDefine.ChannelInfo channelInfo = new DigitalFrame.StructureDefine.ChannelInfo();
                    try
                    {
                        channelList = dfxmlModule.GetChannelCollection();
                    }
                    catch (System.Exception)
                    {
                    }
                    if (channelList.Count == 0)
                    {
                        return;
                    }
                    channelInfo.Account = channelList[0].account;
                    channelInfo.CHGUID = channelList[0].id.Trim();
                    channelInfo.CHGUID = channelInfo.CHGUID.ToLower();
                    return;
                }
                if (propertyName == "Albums")
                {
                    albumList = dfxmlModule.GetAlbumCollection();
                    return;
                }
                if (propertyName == "General")
                {
                    // Only settings that are present (non-null) go into the forwarded table, under
                    // fixed key names, so the receiver sees a missing setting as an absent key
                    // rather than a null value. Each key is added once, so Hashtable.Add cannot
                    // hit a duplicate.
                    generalInfo = dfxmlModule.GetGeneralSetting();
                    System.Collections.Hashtable data = new System.Collections.Hashtable();
                    if (generalInfo.channelsrepeat != null)
                    {
                        data.Add("ChannelsRepeat", generalInfo.channelsrepeat);
                    }
                    if (generalInfo.playinterval != null)
                    {
                        data.Add("PlayInterval", generalInfo.playinterval);
                    }
                    if (generalInfo.zoomstatus != null)
                    {
                        data.Add("ZoomStatus", generalInfo.zoomstatus);
                    }
                    if (generalInfo.autotimesync != null)
                    {
                        data.Add("AutoTimeSync", generalInfo.autotimesync);
                        // An AutoTimeSync value of "0" makes DFTM.SetTimeSync run for this frame
                        // before the settings are forwarded. Any other value is forwarded only.
                        if (generalInfo.autotimesync == "0")
                        {
                            DFTM.SetTimeSync(key);
                        }
                    }
                    if (generalInfo.showdateinformation != null)
                    {
                        data.Add("ShowDateInformation", generalInfo.showdateinformation);
                    }
                    if (generalInfo.dateFormat != null)
                    {
                        data.Add("DateFormat", generalInfo.dateFormat);
                    }
                    if (generalInfo.timeFormat != null)
                    {
                        data.Add("TimeFormat", generalInfo.timeFormat);
                    }
                    if (generalInfo.showmode != null)
                    {
                        data.Add("ShowMode", generalInfo.showmode);
                    }
                    SendMsgExToDFTM.Invoke(0x8006, data, 0x812e, 0x812d, key, messageId);
                    return;
                }
                // The device string is parsed from the same received text. The terminal's device
                // list is copied with ToArray before it is searched, so the loop walks a snapshot
                // and not the live list. If no entry's Guid equals the key, item stays a new
                // DeviceInfo and is passed on as it is.
                if (propertyName == "Device")
                {
                    dfxmlModule.DeviceString = value;
                    deviceSetting = dfxmlModule.GetDeviceSetting();
                    DigitalFrameTerminal.DeviceInfo item = new DigitalFrameTerminal.DeviceInfo();
                    List<DigitalFrameTerminal.DeviceInfo> deviceList = new List<DigitalFrameTerminal.DeviceInfo>();
                    deviceList.AddRange(DFTM.DeviceInfoList.ToArray());
                    foreach (DigitalFrameTerminal.DeviceInfo terminalInfo in deviceList)
                    {
                        if (terminalInfo.Guid == key)
                        {
                            item = terminalInfo;
                            break;
                        }
                    }
                    // The photo library location is written in two places: the terminal entry and
                    // the stored device info's CardInuse. This happens only when the frame is
                    // already known in m_deviceid_deviceinfo.
                    if ((deviceSetting.photoliblocation != null) && (m_deviceid_deviceinfo != null))
                    {
                        if ((m_deviceid_deviceinfo.Count > 0) && m_deviceid_deviceinfo.ContainsKey(key))
                        {
                            item.PhotoLibLocation = deviceSetting.photoliblocation;
                            ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInuse = deviceSetting.photoliblocation;
                        }
                    }
                    DFTM.SetDeviceInfoFromServer(item);
                    // SendMessage blocks until the server window has handled the message. The key
                    // reaches it as a pointer to an unmanaged copy of the string made by
                    // Marshal.StringToHGlobalAuto.
                    SendMessage(DFTM.ServerHandle, 0x802d, Marshal.StringToHGlobalAuto(key), (System.IntPtr)0);
                    return;
                }
                // The GUIDs decide what happens, with album first, then channel, then playlist.
                // With an album GUID, four messages are sent: 0x801e, 0x80a0 with the playlist,
                // 0x8074 with the channel and 0x807a with the album. With only a channel GUID, the
                // last one is left out. With only a playlist GUID, 0x801e is followed by 0x80a7.
                // With none of them, nothing is sent here.
                if (propertyName == "Playing")
                {
                    if ((albumGuid != null) && (albumGuid != string.Empty))
                    {
                        SendMsgToDFTM.Invoke(0x801e, null);
                        SendMsgExToDFTM.Invoke(0x80a0, playlistGuid, 0x812e, 0x812d, null, null);
                        SendMsgToDFTM.Invoke(0x8074, id);
                        SendMsgToDFTM.Invoke(0x807a, albumGuid);
                    }
                    else if ((id != null) && (id != string.Empty))
                    {
                        SendMsgToDFTM.Invoke(0x801e, null);
                        SendMsgExToDFTM.Invoke(0x80a0, playlistGuid, 0x812e, 0x812d, null, null);
                        SendMsgToDFTM.Invoke(0x8074, id);
                    }
                    else if ((playlistGuid != null) && (playlistGuid != string.Empty))
                    {
                        SendMsgToDFTM.Invoke(0x801e, null);
                        SendMsgExToDFTM.Invoke(0x80a7, playlistGuid, 0x812e, 0x812d, null, null);
                    }
                    // Whatever branch was taken above, the frame's terminal entry is then marked
                    // IsTransmit, stored back and announced with 0x801a. The search walks a
                    // snapshot of the list.
                    List<DigitalFrameTerminal.DeviceInfo> deviceList = new List<DigitalFrameTerminal.DeviceInfo>();
                    deviceList.AddRange(DFTM.DeviceInfoList.ToArray());
                    foreach (DigitalFrameTerminal.DeviceInfo terminalInfo in deviceList)
                    {
                        if (key == terminalInfo.Guid)
                        {
                            terminalInfo.IsTransmit = true;
                            DFTM.SetDeviceInfoFromServer(terminalInfo);
                            SendMessage(DFTM.ServerHandle, 0x801a, Marshal.StringToHGlobalAuto(key), (System.IntPtr)0);
                            break;
                        }
                    }
                }
            }
            else if (messageType == "OK")
            {
                // The OK General reply is parsed again from the received text. Unlike the SET
                // path, AutoTimeSync and ShowDateInformation are not copied into the table.
                if (propertyName == "General")
                {
                    dfxmlModule.GeneralFileName = "";
                    dfxmlModule.GeneralString = value;
                    generalInfo = dfxmlModule.GetGeneralSetting();
                    System.Collections.Hashtable settings = new System.Collections.Hashtable();
                    if (generalInfo.channelsrepeat != null)
                    {
                        settings.Add("ChannelsRepeat", generalInfo.channelsrepeat);
                    }
                    if (generalInfo.playinterval != null)
                    {
                        settings.Add("PlayInterval", generalInfo.playinterval);
                    }
                    if (generalInfo.zoomstatus != null)
                    {
                        settings.Add("ZoomStatus", generalInfo.zoomstatus);
                    }
                    {
                        // getshowdatesetting runs on its own background thread with the frame key,
                        // so this handler does not wait for it, and the thread does not keep the
                        // process alive when the application exits.
                        Thread thread = new Thread(getshowdatesetting);
                        thread.IsBackground = true;
                        thread.Start(key);
                    }
                    if (generalInfo.dateFormat != null)
                    {
                        settings.Add("DateFormat", generalInfo.dateFormat);
                    }
                    if (generalInfo.timeFormat != null)
                    {
                        settings.Add("TimeFormat", generalInfo.timeFormat);
                    }
                    if (generalInfo.showmode != null)
                    {
                        settings.Add("ShowMode", generalInfo.showmode);
                    }
                    // After the settings are forwarded, the same module is reused to build a
                    // non-SET Device command with a fresh GUID as its ID, which is sent to the
                    // frame through ExecXML. Its OK reply is handled by the Device branch below.
                    // The flags must be reset first because the module was last used to parse a
                    // response.
                    SendMsgExToDFTM.Invoke(0x8006, settings, 0x812e, 0x812d, key, messageId);
                    
                    dfxmlModule.IsCommand = true;
                    dfxmlModule.IsResponse = false;
                    dfxmlModule.IsSET = false;
                    dfxmlModule.Command_ID = Guid.NewGuid().ToString();
                    dfxmlModule.PropertyName = "Device";
                    dfxmlModule.SetDeviceSetting();
                    dfxmlModule.PropertyName = "";
                    DFTM.ExecXML(key, dfxmlModule.DeviceString);
                }
                else if (propertyName == "Device")
                {
                    dfxmlModule.DeviceFileName = "";
                    dfxmlModule.DeviceString = value;
                    deviceSetting = dfxmlModule.GetDeviceSetting();
                    DigitalFrameTerminal.DeviceInfo item = new DigitalFrameTerminal.DeviceInfo();
                    item.Guid = key;
                    item.IsConnect = true;

                    // TryParse writes directly into item.Angle. For example, " 90 " trimmed gives
                    // 90, and "abc" fails and ends at 0. A null or empty angle skips parsing and
                    // leaves the default.
                    if ((deviceSetting.deviceangle != null) && (deviceSetting.deviceangle != string.Empty) && !int.TryParse(deviceSetting.deviceangle.Trim(), out item.Angle))
                    {
                        item.Angle = 0;
                    }
                    if ((deviceSetting.devicename != null) && (deviceSetting.devicename != string.Empty))
                    {
                        item.DeviceName = deviceSetting.devicename;
                    }
                    if ((deviceSetting.devicetype != null) && (deviceSetting.devicetype != string.Empty))
                    {
                        item.DeviceType = deviceSetting.devicetype;
                    }
                    if ((deviceSetting.deviceguid != null) && (deviceSetting.deviceguid != string.Empty))
                    {
                        item.Guid = deviceSetting.deviceguid;
                    }
                    if ((deviceSetting.deviceid != null) && (deviceSetting.deviceid != string.Empty))
                    {
                        item.Id = deviceSetting.deviceid;
                    }
                    if ((deviceSetting.ipaddress != null) && (deviceSetting.ipaddress != string.Empty))
                    {
                        item.IPAddress = deviceSetting.ipaddress;
                    }
                    if ((deviceSetting.deviceresolution != null) && (deviceSetting.deviceresolution != string.Empty))
                    {
                        // Str2Resolution fills item.Resolution in place through the ref argument.
                        Str2Resolution(deviceSetting.deviceresolution, ref item.Resolution);
                    }
                    // The card list is copied whenever it is non-null, even when it is empty,
                    // unlike the string fields above, which also need to be non-empty.
                    if (deviceSetting.card != null)
                    {
                        item.CardName = deviceSetting.card;
                    }
                    if ((deviceSetting.photoliblocation != null) && (deviceSetting.photoliblocation != string.Empty))
                    {
                        item.PhotoLibLocation = deviceSetting.photoliblocation;
                    }
                    if ((deviceSetting.firmwareversion != null) && (deviceSetting.firmwareversion != string.Empty))
                    {
                        item.FirmwareVersion = deviceSetting.firmwareversion;
                    }
                    // IsTransmit is taken from the first stored device info whose DeviceID equals
                    // the final item Guid, which may be the deviceguid from the reply rather than
                    // the key.
                    IEnumerator enumerator = m_deviceid_deviceinfo.Values.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        DigitalFrame.StructureDefine.DeviceInfo current = (DigitalFrame.StructureDefine.DeviceInfo)enumerator.Current;
                        if (current.DeviceID == item.Guid)
                        {
                            item.IsTransmit = current.IsTransmit;
                            break;
                        }
                    }
                    // The loop checks every terminal that is syncing or that owns a sync thread.
                    // When its photo library location differs from this frame's, or this frame's
                    // card list does not contain that location, the terminal is sent 0x80af and
                    // 0x80af is also posted with this frame's key. PostMessage returns at once,
                    // unlike SendMessage.
                    List<DigitalFrameTerminal.DeviceInfo> deviceList = new List<DigitalFrameTerminal.DeviceInfo>();
                    deviceList.AddRange(DFTM.DeviceInfoList.ToArray());
                    foreach (DigitalFrameTerminal.DeviceInfo terminalInfo in deviceList)
                    {
                        if (terminalInfo.IsSyncing || ((m_deviceid_thread.Count > 0) && m_deviceid_thread.ContainsKey(terminalInfo.Guid)))
                        {
                            if ((terminalInfo.PhotoLibLocation != item.PhotoLibLocation) || !item.CardName.Contains(terminalInfo.PhotoLibLocation))
                            {
                                SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812d, terminalInfo.Guid, null);
                                PostMessage(DFTM.ServerHandle, 0x80af, Marshal.StringToHGlobalAuto(key), (System.IntPtr)0);
                            }
                        }
                    }
                    // The terminal entry is stored before the 0x801d notification, so the server
                    // window can read the updated info while it handles the message. Both the key
                    // and the message ID are marshalled to unmanaged strings.
                    DFTM.SetDeviceInfoFromServer(item);
                    SendMessage(DFTM.ServerHandle, 0x801d, Marshal.StringToHGlobalAuto(key), Marshal.StringToHGlobalAuto(messageId));
                    
                    // 获取角度信息处理
                    if ((messageId != null) && m_GetAngleMSGID.Contains(messageId))
                    {
                        if (m_GetAngleMSGID.IndexOf(messageId) != (m_GetAngleMSGID.Count - 1))
                        {
                            m_GetAngleMSGID.Remove(messageId);
                        }
                        else
                        {
                            m_GetAngleMSGID.Remove(messageId);
                            SendMessage(DFTM.ServerHandle, 0x801a, Marshal.StringToHGlobalAuto(key), (System.IntPtr)0);
                            m_GetAngleInfo = false;
                        }
                    }
                    else
                    {
                        // Stored cards whose names are missing from the reply's card list are
                        // pruned. The loop walks a copy so that removing from the live CardInfos
                        // list does not break the enumeration. This path reads
                        // deviceSetting.card.Count, so it needs the card list to be present.
                        if ((deviceSetting.card.Count > 0) && (m_deviceid_deviceinfo.Count > 0) && m_deviceid_deviceinfo.ContainsKey(key) && (((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInfos != null) && (((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInfos.Count > 0))
                        {
                            // 清理无效卡片信息
                            List<DigitalFrame.StructureDefine.CardInfo> cardInfos = new List<DigitalFrame.StructureDefine.CardInfo>();
                            cardInfos.AddRange(((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInfos.ToArray());
                            foreach (DigitalFrame.StructureDefine.CardInfo cardInfo in cardInfos)
                            {
                                bool found = false;
                                foreach (string cardName in deviceSetting.card)
                                {
                                    if (cardInfo.CardName == cardName)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                {
                                    ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInfos.Remove(cardInfo);
                                }
                            }
                        }
                        
                        // Only the first card is requested here. Its new command GUID is mapped to
                        // the frame key in m_cardcmd_deviceid, so the Card reply, which carries
                        // that ID as its response ID, can be tied back to this frame.
                        if (deviceSetting.card.Count > 0)
                        {
                            // 发送CARD命令获取卡片信息
                            string cardCommandId = Guid.NewGuid().ToString();
                            m_cardcmd_deviceid.Add(cardCommandId, key);
                            
                            DigitalFrame.XMLModule.XMLCardInfo cardRequest = new DigitalFrame.XMLModule.XMLCardInfo();
                            // The card name is used both as the card name and as the card ID of
                            // the request.
                            cardRequest.cardname = deviceSetting.card[0];
                            cardRequest.cardid = deviceSetting.card[0];
                            dfxmlModule.CardFileName = "";
                            dfxmlModule.IsCommand = true;
                            dfxmlModule.IsResponse = false;
                            dfxmlModule.PropertyName = "Card";
                            dfxmlModule.IsSET = false;
                            dfxmlModule.Command_ID = cardCommandId;
                            dfxmlModule.CardInfo = cardRequest;
                            dfxmlModule.SetCardSetting();
                            DFTM.ExecXML(key, dfxmlModule.CardString);
                        }
                    }
                }
                else if (propertyName == "Card")
                {
                    // 处理Card响应，建立卡片信息与设备的关联
                    dfxmlModule.CardFileName = "";
                    // The Card reply is copied field by field into a StructureDefine.CardInfo. The
                    // sizes stay text, with a trailing K.
                    dfxmlModule.CardString = value;
                    cardSetting = dfxmlModule.GetCardSetting();
                    
                    DigitalFrame.StructureDefine.CardInfo newCard = new DigitalFrame.StructureDefine.CardInfo();
                    newCard.CardDescription = cardSetting.carddescription;
                    newCard.CardFolder = cardSetting.cardfolderpath;
                    newCard.CardPhotoLib = cardSetting.cardphotolibrary;
                    newCard.CardTotalSize = cardSetting.cardtotalsize;
                    newCard.CardName = cardSetting.cardname;
                    newCard.CardFreeSize = cardSetting.cardfreesize;
                    long totalSize = 0L;
                    long freeSize = 0L;
                    newCard.CardContainsMyGallery = cardSetting.containsMyGallery;
                    
                    // 计算卡片使用大小
                    long.TryParse(newCard.CardTotalSize.Trim().ToUpper().Replace("K", ""), out totalSize);
                    if (newCard.CardFreeSize != null)
                    {
                        long.TryParse(newCard.CardFreeSize.Trim().ToUpper().Replace("K", ""), out freeSize);
                    }
                    long usedSize = totalSize - freeSize;
                    newCard.CardUsedSize = usedSize.ToString() + "K";
                    
                    // This runs only when the reply answers a card command still in the pending
                    // table. If no device info is stored at all, the mapping is dropped, 0x802d is
                    // posted and the method returns before the next card or the channel list is
                    // requested.
                    if (m_cardcmd_deviceid.Count > 0 && m_cardcmd_deviceid.ContainsKey(messageId))
                    {
                        if (m_deviceid_deviceinfo == null || m_deviceid_deviceinfo.Count == 0)
                        {
                            m_cardcmd_deviceid.Remove(messageId);
                            PostMessage(DFTM.ServerHandle, 0x802d, Marshal.StringToHGlobalAuto(key), (System.IntPtr)0);
                            return;
                        }
                        // A null CardInfos list is created first, so the replace and add steps
                        // below always have a list to work on.
                        if (((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[m_cardcmd_deviceid[messageId].ToString()]).CardInfos == null)
                        {
                            ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[m_cardcmd_deviceid[messageId].ToString()]).CardInfos = new List<DigitalFrame.StructureDefine.CardInfo>();
                        }
                        // An existing card with the same name is replaced. The break right after
                        // Remove matters, because continuing a foreach over a List after it has
                        // been changed throws InvalidOperationException.
                        foreach (DigitalFrame.StructureDefine.CardInfo existingCard in ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[m_cardcmd_deviceid[messageId].ToString()]).CardInfos)
                        {
                            if (existingCard.CardName == newCard.CardName)
                            {
                                ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[m_cardcmd_deviceid[messageId].ToString()]).CardInfos.Remove(existingCard);
                                break;
                            }
                        }
                        ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[m_cardcmd_deviceid[messageId].ToString()]).CardInfos.Add(newCard);
                        // The command mapping is removed only after the card is stored, so the
                        // completion check below sees this command as finished.
                        m_cardcmd_deviceid.Remove(messageId);
                    }
                    
                    // 处理多卡设备时自动切换卡片
                    if (((m_deviceid_deviceinfo.Count > 0) && m_deviceid_deviceinfo.ContainsKey(key)) && (((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardName != null))
                    {
                        List<string> cardNames = ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardName;
                        int nextIndex = -1;
                        for (int i = 0; i < cardNames.Count; i++)
                        {
                            if (cardNames[i] == cardSetting.cardname)
                            {
                                nextIndex = i + 1;
                                if (nextIndex >= cardNames.Count)
                                {
                                    nextIndex = -1;
                                }
                            }
                        }
                        if (nextIndex != -1)
                        {
                            // 切换到下一张卡片
                            string nextCardCommandId = Guid.NewGuid().ToString();
                            // Each follow-up card request gets its own GUID entry, so several
                            // cards of one frame can be outstanding in the table one after
                            // another.
                            m_cardcmd_deviceid.Add(nextCardCommandId, key);
                            DigitalFrame.XMLModule.XMLCardInfo nextCardRequest = new DigitalFrame.XMLModule.XMLCardInfo();
                            nextCardRequest.cardname = cardNames[nextIndex];
                            nextCardRequest.cardid = cardNames[nextIndex];
                            dfxmlModule.CardFileName = "";
                            dfxmlModule.IsCommand = true;
                            dfxmlModule.IsResponse = false;
                            dfxmlModule.IsSET = false;
                            dfxmlModule.PropertyName = "Card";
                            dfxmlModule.Command_ID = nextCardCommandId;
                            dfxmlModule.CardInfo = nextCardRequest;
                            dfxmlModule.SetCardSetting();
                            DFTM.ExecXML(key, dfxmlModule.CardString);
                        }
                        else
                        {
                            // 获取当前卡片的频道列表
                            string channelCommandId = Guid.NewGuid().ToString();
                            dfxmlModule.ChannelFileName = "";
                            dfxmlModule.Command_ID = channelCommandId;
                            dfxmlModule.PropertyName = "Card";
                            m_channelcmdid_deviceid.Add(channelCommandId, key);
                            dfxmlModule.IsCommand = true;
                            dfxmlModule.IsResponse = false;
                            dfxmlModule.IsSET = false;
                            dfxmlModule.SetChannelCollection();
                            DFTM.ExecXML(key, dfxmlModule.ChannelString);
                        }
                    }

                    // The frame counts as done only when no pending card command and no pending
                    // channel command maps to its key. For example, if the last card reply has
                    // just queued a channel request, channelsDone is false and the finish step
                    // waits for the Channels reply.
                    ICollection pendingCards = m_cardcmd_deviceid.Values;
                    ICollection pendingChannels = m_channelcmdid_deviceid.Values;
                    bool cardsDone = true;
                    bool channelsDone = true;
                    
                    foreach (string pendingId in pendingCards)
                    {
                        if (pendingId == key)
                        {
                            cardsDone = false;
                        }
                    }
                    foreach (string pendingId in pendingChannels)
                    {
                        if (pendingId == key)
                        {
                            channelsDone = false;
                        }
                    }
                    
                    if (cardsDone && channelsDone)
                    {
                        // Stored sync channels are cleared only when no sync thread exists for the
                        // frame. Only this frame's entry is removed.
                        if (m_deviceid_syncchannels != null && m_deviceid_syncchannels.Count > 0 && m_deviceid_syncchannels.Contains(key) && m_deviceid_syncchannels[key] != null && !m_deviceid_thread.ContainsKey(key))
                        {
                            m_deviceid_syncchannels.Remove(key);
                        }
                        // CheckGetInfoTimer is one shared timer and is stopped whenever a frame
                        // completes here. The frame is then removed from the wait list, its time
                        // is synced and its stored device info is sent with 0x801b.
                        CheckGetInfoTimer.Stop();
                        if (m_wait_deviceid.Contains(key))
                        {
                            m_wait_deviceid.Remove(key);
                        }
                        DFTM.SetTimeSync(key);
                        SendMsgExToDFTM.Invoke(0x801b, m_deviceid_deviceinfo[key], 0x812e, 0x812d, null, null);
                    }
                }
                else if (propertyName == "Channels")
                {
                    // 处理Channels响应，收集卡片的频道信息
                    dfxmlModule.ChannelFileName = "";
                    // A parse failure is swallowed and leaves cardChannelList empty, so an empty
                    // collection is still stored for the frame. Each GUID is trimmed and
                    // lower-cased, so " CH1 " becomes "ch1".
                    dfxmlModule.ChannelString = value;
                    try
                    {
                        cardChannelList = dfxmlModule.GetChannelCollection();
                    }
                    catch (System.Exception) { }
                    
                    DigitalFrame.StructureDefine.SimplifyChannelInfoCollection channelCollection = new DigitalFrame.StructureDefine.SimplifyChannelInfoCollection();
                    foreach (DigitalFrame.XMLModule.XMLChannelInfo channel in cardChannelList)
                    {
                        DigitalFrame.StructureDefine.SimplifyChannelInfo simplifyChannel = new DigitalFrame.StructureDefine.SimplifyChannelInfo();
                        simplifyChannel.CHGUID = channel.id.Trim();
                        simplifyChannel.Name = channel.name;
                        simplifyChannel.Size = channel.size;
                        simplifyChannel.Description = channel.description;
                        simplifyChannel.CHGUID = simplifyChannel.CHGUID.ToLower();
                        channelCollection.Add(simplifyChannel);
                    }
                    
                    // The latest channel list per frame is kept. An earlier list for the same key
                    // is overwritten instead of added again, which would throw on a duplicate key.
                    if ((m_deviceid_cardchannellist.Count == 0) || !m_deviceid_cardchannellist.ContainsKey(key))
                    {
                        m_deviceid_cardchannellist.Add(key, channelCollection);
                    }
                    else
                    {
                        m_deviceid_cardchannellist[key] = channelCollection;
                    }
                    
                    // The collection is attached as PhotoLibraryChannels only when the reply
                    // answers a pending channel command whose frame is known. The null check works
                    // on the entry the command maps to, while the assignment targets the entry
                    // under this key.
                    if (((m_channelcmdid_deviceid.Count > 0) && m_channelcmdid_deviceid.ContainsKey(messageId)) && m_deviceid_deviceinfo.ContainsKey(m_channelcmdid_deviceid[messageId].ToString()))
                    {
                        if (((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[m_channelcmdid_deviceid[messageId].ToString()]).PhotoLibraryChannels == null)
                        {
                            ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[m_channelcmdid_deviceid[messageId].ToString()]).PhotoLibraryChannels = new DigitalFrame.StructureDefine.SimplifyChannelInfoCollection();
                        }
                        ((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).PhotoLibraryChannels = channelCollection;
                        m_channelcmdid_deviceid.Remove(messageId);
                        // After the matched command is removed, any other pending channel commands
                        // for this frame are discarded too.
                        if (m_channelcmdid_deviceid.Values.Count > 0)
                        {
                            // The matching keys are collected first and removed in a second pass,
                            // because removing from the table while enumerating its Keys would
                            // throw.
                            List<string> staleCommandIds = new List<string>();
                            foreach (string pendingCommandId in m_channelcmdid_deviceid.Keys)
                            {
                                if (m_channelcmdid_deviceid[pendingCommandId].ToString() == key)
                                {
                                    staleCommandIds.Add(pendingCommandId);
                                }
                            }
                            foreach (string staleCommandId in staleCommandIds)
                            {
                                m_channelcmdid_deviceid.Remove(staleCommandId);
                            }
                        }
                    }

                    // This is the same completion test as in the Card branch. Here, though, the
                    // device info is sent with 0x801b before the timer is stopped and the wait
                    // list is cleaned.
                    ICollection pendingCards = m_cardcmd_deviceid.Values;
                    ICollection pendingChannels = m_channelcmdid_deviceid.Values;
                    bool cardsDone = true;
                    bool channelsDone = true;
                    
                    foreach (string pendingId in pendingCards)
                    {
                        if (pendingId == key)
                        {
                            cardsDone = false;
                        }
                    }
                    foreach (string pendingId in pendingChannels)
                    {
                        if (pendingId == key)
                        {
                            channelsDone = false;
                        }
                    }
                    
                    if (cardsDone && channelsDone)
                    {
                        if ((((m_deviceid_syncchannels != null) && (m_deviceid_syncchannels.Count > 0)) && m_deviceid_syncchannels.Contains(key)) && (m_deviceid_syncchannels[key] != null))
                        {
                            // The frame's stored sync channels are dropped only when no sync
                            // thread is registered for it.
                            if ((m_deviceid_thread.Count == 0) || !m_deviceid_thread.ContainsKey(key))
                            {
                                m_deviceid_syncchannels.Remove(key);
                            }
                        }
                        SendMsgExToDFTM.Invoke(0x801b, m_deviceid_deviceinfo[key], 0x812e, 0x812d, null, null);
                        CheckGetInfoTimer.Stop();
                        if (m_wait_deviceid.Contains(key))
                        {
                            m_wait_deviceid.Remove(key);
                        }
                        DFTM.SetTimeSync(key);
                    }
                }
                else if (propertyName == "Sync")
                {
                    // 开始同步处理
                    if (movingGallery)
                    {
                        return;
                    }
                    // Thread_CANCEL marks a sync that was stopped or cancelled for this frame. In that
                    // case no new sync thread is started.
                    if ((m_deviceid_threadstatus.Count > 0) && m_deviceid_threadstatus.ContainsKey(key) && (((int)m_deviceid_threadstatus[key]) == SyncThreadStatus.Thread_CANCEL))
                    {
                        return;
                    }
                    if ((m_deviceid_threadstatus.Count > 0) && m_deviceid_threadstatus.ContainsKey(key) && (((int)m_deviceid_threadstatus[key]) == SyncThreadStatus.Thread_CANCEL))
                    {
                        return;
                    }

                    // 启动同步线程
                    Thread worker = new Thread(SyncThread);
                    worker.Name = key;
                    worker.IsBackground = true;
                    if (((m_deviceid_thread.Count != 0) && m_deviceid_thread.ContainsKey(key)) && !((Thread)m_deviceid_thread[key]).IsAlive)
                    {
                        m_deviceid_thread.Remove(key);
                    }
                    if ((m_deviceid_thread.Count == 0) || !m_deviceid_thread.ContainsKey(key))
                    {
                        m_deviceid_thread.Add(key, worker);
                        worker.Start(key);
                    }
                    SendMsgExToDFTM.Invoke(0x80ab, null, 0x812e, 0x812d, key, messageId);
                }
                else if (propertyName == "GallerySize")
                {
                    // 处理图库大小响应
                    dfxmlModule.GeneralFileName = "";
                    dfxmlModule.GeneralString = value;
                    generalInfo = dfxmlModule.GetGeneralSetting();
                    string gallerySize = generalInfo.gallerysize;
                    System.Collections.Hashtable result = new System.Collections.Hashtable();
                    // Gallery results are keyed by frame: this reply carries the size, the delete
                    // and copy replies below "0", and the FAILED branch "-1" for all three.
                    result.Add(key, gallerySize);
                    // The size goes out keyed by the frame, so one message identifies which frame
                    // it is for.
                    SendMsgExToDFTM.Invoke(0x803a, result, 0x812e, 0x812f, null, null);
                }
                else if (propertyName == "GalleryDeleted")
                {
                    // 处理图库删除响应
                    System.Collections.Hashtable result = new System.Collections.Hashtable();
                    result.Add(key, "0");
                    SendMsgExToDFTM.Invoke(0x803b, result, 0x812e, 0x812f, null, null);
                }
                else if (propertyName == "GalleryCopied")
                {
                    // 处理图库复制响应
                    System.Collections.Hashtable result = new System.Collections.Hashtable();
                    result.Add(key, "0");
                    SendMsgExToDFTM.Invoke(0x803c, result, 0x812e, 0x812f, null, null);
                }
                else if (propertyName == "ChannelDelete")
                {
                    // 处理删除频道响应
                    m_deleting = false;
                    dfxmlModule.GeneralString = value;
                    generalInfo = dfxmlModule.GetGeneralSetting();
                    m_finish_delete_channel = generalInfo.deletechannelguid.ToLower();
                    
                    // If this frame's sync was stopped (Thread_CANCEL), the stop is passed on to the
                    // terminal and the sync action.
                    if ((m_deviceid_threadstatus.Count > 0) && m_deviceid_threadstatus.ContainsKey(key) && (((int)m_deviceid_threadstatus[key]) == SyncThreadStatus.Thread_CANCEL))
                    {
                        SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                        DFTM.SyncAction(key, 2);
                        return;
                    }
                }
                else if (propertyName == "AlbumDelete")
                {
                    // 处理删除相册响应
                    m_deleting = false;
                    // This mirrors ChannelDelete, but the lower-cased album GUID goes into
                    // m_finish_delete_album and the same Thread_CANCEL check follows.
                    dfxmlModule.GeneralString = value;
                    generalInfo = dfxmlModule.GetGeneralSetting();
                    m_finish_delete_album = generalInfo.deletealbumguid.ToLower();
                    
                    if ((m_deviceid_threadstatus.Count > 0) && m_deviceid_threadstatus.ContainsKey(key) && (((int)m_deviceid_threadstatus[key]) == SyncThreadStatus.Thread_CANCEL))
                    {
                        SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                        DFTM.SyncAction(key, 2);
                        return;
                    }
                }
                else if (propertyName == "GetFileList")
                {
                    // 处理获取文件列表响应
                    dfxmlModule.GeneralString = value;
                    // The file list is stored in m_filelist before m_getfilelistresponse is
                    // raised. If the sync was marked cancelled, the stop is then passed on as in
                    // the delete replies.
                    generalInfo = dfxmlModule.GetGeneralSetting();
                    m_filelist = generalInfo.filelist;
                    m_getfilelistresponse = true;
                    
                    if ((m_deviceid_threadstatus.Count > 0) && m_deviceid_threadstatus.ContainsKey(key) && (((int)m_deviceid_threadstatus[key]) == SyncThreadStatus.Thread_CANCEL))
                    {
                        SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                        DFTM.SyncAction(key, 2);
                        return;
                    }
                }
            }
            else if ((messageType == "FAILED") || (messageType == "FAIL"))
            {
                // 处理设备返回失败的响应
                if (propertyName == "Sync")
                {
                    // A failed Sync removes the frame's stored sync channels. It reports 0x80ab
                    // like the OK path, but with the error code as data in place of null.
                    string errorCode = dfxmlModule.GetResponseErrorCode();
                    string errorMessage = dfxmlModule.GetResponseErrorMessage();
                    m_deviceid_syncchannels.Remove(key);
                    SendMsgExToDFTM.Invoke(0x80ab, errorCode, 0x812e, 0x812d, key, messageId);
                }
                else if (propertyName == "GalleryDeleted")
                {
                    // Gallery failures use the same message numbers as their OK replies, with "-1"
                    // as the frame's result.
                    System.Collections.Hashtable result = new System.Collections.Hashtable();
                    result.Add(key, "-1");
                    SendMsgExToDFTM.Invoke(0x803b, result, 0x812e, 0x812f, null, null);
                }
                else if (propertyName == "GallerySize")
                {
                    System.Collections.Hashtable result = new System.Collections.Hashtable();
                    result.Add(key, "-1");
                    SendMsgExToDFTM.Invoke(0x803a, result, 0x812e, 0x812f, null, null);
                }
                else if (propertyName == "GalleryCopied")
                {
                    System.Collections.Hashtable result = new System.Collections.Hashtable();
                    result.Add(key, "-1");
                    SendMsgExToDFTM.Invoke(0x803c, result, 0x812e, 0x812f, null, null);
                }
                else if (propertyName == "ChannelDelete")
                {
                    // 处理删除频道失败
                    m_deleting = false;
                    dfxmlModule.GeneralString = value;
                    generalInfo = dfxmlModule.GetGeneralSetting();
                    string errorCode = generalInfo.deleteerrorcode;
                    string deletedChannelGuid = generalInfo.deletechannelguid.ToLower();
                    
                    // EROFS sends action MSG_SYNC_DISK_READONLY to the terminal, or
                    // MSG_SYNC_DISK_INTERNAL_ERROR when the card in use is "favor". It then marks
                    // the sync as stopped for the frame.
                    if (errorCode == DeleteChannelErrorCode.EROFS.ToString())
                    {
                        int action = ErrorMsg.MSG_SYNC_DISK_READONLY;
                        if (((m_deviceid_deviceinfo != null) && (m_deviceid_deviceinfo.Count > 0)) && (m_deviceid_deviceinfo.ContainsKey(key) && (((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInuse != null)) && ((((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInuse == "favor") && (action == ErrorMsg.MSG_SYNC_DISK_READONLY)))
                        {
                            action = ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
                        }

                        System.Collections.Hashtable actions = new System.Collections.Hashtable();
                        actions.Add(key, action);
                        SendMsgExToDFTM.Invoke(0x80b5, null, 0x812e, 0x812d, actions, null);

                        // Thread_CANCEL is added when the frame has no status yet and overwrites
                        // the status otherwise, so later replies for this frame see the sync as
                        // cancelled.
                        if ((m_deviceid_threadstatus.Count == 0) || !m_deviceid_threadstatus.ContainsKey(key))
                        {
                            m_deviceid_threadstatus.Add(key, SyncThreadStatus.Thread_CANCEL);
                        }
                        else
                        {
                            m_deviceid_threadstatus[key] = SyncThreadStatus.Thread_CANCEL;
                        }
                        DFTM.SyncAction(key, 2);
                        return;
                    }
                    // ENOENT still counts the channel as handled by storing it as finished. The
                    // sync is cancelled only if it was already marked stopped.
                    if (errorCode == DeleteChannelErrorCode.ENOENT.ToString())
                    {
                        m_finish_delete_channel = deletedChannelGuid;
                        if ((m_deviceid_threadstatus.Count > 0) && m_deviceid_threadstatus.ContainsKey(key) && (((int)m_deviceid_threadstatus[key]) == SyncThreadStatus.Thread_CANCEL))
                        {
                            SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                            DFTM.SyncAction(key, 2);
                            return;
                        }
                    }
                    else if (errorCode == DeleteChannelErrorCode.EINTR.ToString())
                    {
                        m_finish_delete_channel = deletedChannelGuid;
                        SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                        DFTM.SyncAction(key, 2);
                        return;
                    }
                    else
                    {
                        // 处理其他错误
                        SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                        DFTM.SyncAction(key, 2);
                    }
                }
                else if (propertyName == "AlbumDelete")
                {
                    // 处理删除相册失败
                    m_deleting = false;
                    dfxmlModule.GeneralString = value;
                    generalInfo = dfxmlModule.GetGeneralSetting();
                    string errorCode = generalInfo.deleteerrorcode;
                    string deletedAlbumGuid = generalInfo.deletealbumguid.ToLower();
                    
                    if (errorCode == DeleteChannelErrorCode.EROFS.ToString())
                    {
                        int action = ErrorMsg.MSG_SYNC_DISK_READONLY;
                        if (((m_deviceid_deviceinfo != null) && (m_deviceid_deviceinfo.Count > 0)) && (m_deviceid_deviceinfo.ContainsKey(key) && (((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInuse != null)) && ((((DigitalFrame.StructureDefine.DeviceInfo)m_deviceid_deviceinfo[key]).CardInuse == "favor") && (action == ErrorMsg.MSG_SYNC_DISK_READONLY)))
                        {
                            action = ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
                        }
                        
                        System.Collections.Hashtable actions = new System.Collections.Hashtable();
                        actions.Add(key, action);
                        SendMsgExToDFTM.Invoke(0x80b5, null, 0x812e, 0x812d, actions, null);
                        
                        if ((m_deviceid_threadstatus.Count == 0) || !m_deviceid_threadstatus.ContainsKey(key))
                        {
                            m_deviceid_threadstatus.Add(key, SyncThreadStatus.Thread_CANCEL);
                        }
                        else
                        {
                            m_deviceid_threadstatus[key] = SyncThreadStatus.Thread_CANCEL;
                        }
                        DFTM.SyncAction(key, 2);
                        return;
                    }
                    if (errorCode == DeleteChannelErrorCode.ENOENT.ToString())
                    {
                        m_finish_delete_album = deletedAlbumGuid;
                        if ((m_deviceid_threadstatus.Count > 0) && m_deviceid_threadstatus.ContainsKey(key) && (((int)m_deviceid_threadstatus[key]) == SyncThreadStatus.Thread_CANCEL))
                        {
                            SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                            DFTM.SyncAction(key, 2);
                            return;
                        }
                    }
                    else
                    {
                        // EINTR records the album as finished before passing on the stop. Other
                        // codes only pass on the stop. Both then reach the end of the method
                        // without an explicit return.
                        if (errorCode == DeleteChannelErrorCode.EINTR.ToString())
                        {
                            m_finish_delete_album = deletedAlbumGuid;
                            SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                            DFTM.SyncAction(key, 2);
                        }
                        else
                        {
                            SendMsgExToDFTM.Invoke(0x80af, null, 0x812e, 0x812e, key, null);
                            DFTM.SyncAction(key, 2);
                        }
                    }
                }
            }
        }
    }
}
