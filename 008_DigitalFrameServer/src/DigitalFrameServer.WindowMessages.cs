/*
 * Handles the custom window messages that reach this form, as one long if/else chain on m.Msg
 * inside DefWndProc. Most branches read their string arguments from WParam and LParam with
 * Marshal.PtrToStringAuto or fetch an object with ServerDataFromDFTM, then act through DFTM,
 * SendMsgExToDFTM, or a PostMessage back to DFTM.ServerHandle. Several hashtables keyed by device
 * id are shared across branches and with the background threads started here: pending card and
 * channel commands, card channel lists, cached device info, sync threads, their status and their
 * channel lists. XML replies and commands are built on the shared DFXMLModule.Instance2: its
 * properties are set first, a Set... call builds the text, and the matching ...String property is
 * read afterwards. Branches that return early skip base.DefWndProc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using DigitalFrame;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;
using DigitalFrame.XMLModule;
using DigitalFrameTerminal;
using Microsoft.Win32;
using DeviceInfo = DigitalFrameTerminal.DeviceInfo;
namespace DigitalFrameServer
{
    public partial class DigitalFrameServer : Form
    {
        /// <summary>
        /// The first branch whose test matches m.Msg wins, so the order of the else-if tests
        /// decides which handler runs for a message listed more than once. Work that may block,
        /// such as linking, lock waits, aborts and per-device pushes, is moved onto background
        /// threads so the window procedure can return.
        /// </summary>
        protected override void DefWndProc(ref Message m)
        {
            // The requesting window's handle arrives in WParam, and the reply is addressed to it.
            if (m.Msg == WM_MSG_GET_PORT)
            {
                // The reply carries PortNumber and this form's handle as its two parameters, so
                // the requester can post back to this window.
                SendMessage(m.WParam, WM_MSG_SEND_PORT, PortNumber, (int)this.Handle);
            }
            else if (m.Msg == WM_MSG_HEARTBEAT_ACK)
            {
                // A program answers every heartbeat: it is listed once.
                if (!ClientHandle.Contains(m.WParam))
                    ClientHandle.Add(m.WParam);
            }
            else if (m.Msg == WM_MSG_CHANGE_PICTURE)
            {
                // With no devices there is nothing to send, so both timers are stopped. The return
                // also skips base.DefWndProc.
                if (DFTM.GetDeviceNumber() == 0)
                {
                    AnimationTimer.Stop();
                    SendPictureTimer.Stop();
                    return;
                }
                // The program's picture goes to the frames as the control center's do: the raw
                // picture for each angle and size the frames need, rendered and sent.
                byte[] picture = PhotosHost.Photos.RetrievePictureInfo().PImage;
                // The table maps each required resolution string to the same picture bytes.
                // GetRequireResolution must not repeat a value, because Hashtable.Add throws
                // ArgumentException on a duplicate key.
                Hashtable raw = new Hashtable();
                foreach (string res in GetRequireResolution())
                    raw.Add(res, picture);
                // The table is sent first, and only after that does the local display change,
                // using the current ShowMode and a new, empty PhotoInfo.
                Send2ServerBMP(raw);
                // changepic gets ShowMode and a blank PhotoInfo, not the picture info read above.
                changepic(ShowMode, new PhotoInfo());
            }
            else if (m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PRESS)
            {
            }
            else if (m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_DOWN ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_GOTO ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_DORMETRO ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_MENU ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_NEXT ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PAUSE ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PLAY ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PRE ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_PRESS ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_SAVE ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_STOP ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_TEXT ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_REFRESH ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_UP ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_SHOW_INFO ||
                     m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_KEY_ROTATE)
            {
                // The list below also names WM_KEY_PRESS, but the empty branch above catches that
                // message first, so it never reaches this code. Copying DeviceInfoList into a new
                // list lets the loops iterate a snapshot, so changes to DFTM's list during the
                // loop do not break enumeration.
                List<DeviceInfo> list = new List<DeviceInfo>();
                list.AddRange(DFTM.DeviceInfoList.ToArray());

                // The frame parts post a key with an integer WParam (the frame's photo number, 0
                // or -1). A WParam of the DFTM receiver id means the key is only forwarded to the
                // frames when one of them is in transmit mode. Otherwise the key is passed to DFTM.
                if (m.WParam.ToInt32() == (int)RECEIVER.DFTM)
                {
                    //先判斷當前設備是否為手機模式，是則送訊息給MONACO
                    if (list.Count == 0)
                    {
                        //沒有任何連線時直接返回
                        return;
                    }
                    // The flag stays false unless at least one device is both connected and
                    // transmitting. Connected devices that are not transmitting do not count.
                    bool isMonacoMode = false;
                    // The loop does not break on the first hit. The result is the same, because
                    // the flag is only ever set to true.
                    foreach (DeviceInfo di in list)
                    {
                        if (di.IsConnect && di.IsTransmit) //只要有一個設備處於monaco模式中則為true
                            isMonacoMode = true;
                    }

                    // Worked case: with two devices, one connected and not transmitting and one
                    // connected and transmitting, the flag is true and the key code m.Msg goes to
                    // MonacoSendKey. With neither transmitting, the key is dropped.
                    if (isMonacoMode)
                        DFTM.MonacoSendKey(m.Msg);
                }
                else
                {
                    // The key code travels as the message argument, and the WParam integer as the
                    // extra value, so DFTM gets both the key and the photo number that came with
                    // it.
                    SendMsgExToDFTM(UIActionMsg.MSG_KEY_EVENT, m.Msg, (int)SENDER.UI, (int)RECEIVER.DFTM, m.WParam.ToInt32(), null);
                }
            }
            else if (m.Msg == (int)(SETTING_MSG.GET_CHANNEL_INFO_REQ))
            {
                // WParam names where the reply goes and LParam carries the request's message id.
                // The reply target is read from WParam again when the XML is sent.
                string func = Marshal.PtrToStringAuto(m.WParam);
                string id = Marshal.PtrToStringAuto(m.LParam);
                Console.WriteLine("SettingMsg.MSG_GET_CHANNEL_INFO_RES");
                // The direct cast throws InvalidCastException if ServerDataFromDFTM returns
                // anything other than a PlaylistInfoCollection for this request.
                PlaylistInfoCollection playlists = (PlaylistInfoCollection)ServerDataFromDFTM((int)SETTING_MSG.GET_CHANNEL_INFO_REQ);
                List<XMLPlaylistInfo> playlistList = new List<XMLPlaylistInfo>();
                foreach (PlaylistInfo pi in playlists)
                {
                    XMLPlaylistInfo xmlpi = new XMLPlaylistInfo();
                    xmlpi.description = pi.Description;
                    xmlpi.id = pi.Id;
                    // A playlist whose Id is "0" is shown with the localized AllChannels text, not
                    // its stored name, so the reply follows the current resource culture.
                    if (pi.Id == "0")
                        xmlpi.name = global::DigitalFrameServer.Properties.Resources.AllChannels;
                    else
                        xmlpi.name = pi.Name;
                    playlistList.Add(xmlpi);
                }
                // The filename is cleared before building, and every property used by
                // SetPlaylistCollection is set before that call, because the builder is shared
                // with every other branch here.
                DFXMLModule.Instance2.PlaylistFileName = "";
                DFXMLModule.Instance2.PlaylistInfoList = playlistList;
                DFXMLModule.Instance2.PropertyName = "Categories";
                DFXMLModule.Instance2.IsResponse = true;
                DFXMLModule.Instance2.IsResponseStatusOK = true;
                DFXMLModule.Instance2.Response_ID = id;
                // SetPlaylistCollection must run after the properties above and before
                // PlaylistString is read, or the reply would carry whatever the builder held from
                // an earlier request.
                DFXMLModule.Instance2.SetPlaylistCollection();
                // The reply goes to the id string held in WParam.
                DFTM.ExecXMLNoThread(Marshal.PtrToStringAuto(m.WParam), DFXMLModule.Instance2.PlaylistString);
            }
            else if (m.Msg == (int)(SETTING_MSG.GET_CHANNEL_INFO_REQ_TEST))
            {

                string func = Marshal.PtrToStringAuto(m.WParam);
                string id = Marshal.PtrToStringAuto(m.LParam);
                Console.WriteLine("SettingMsg.MSG_GET_CHANNEL_INFO_RES");
                SimplifyChannelInfoCollection channels = (SimplifyChannelInfoCollection)ServerDataFromDFTM((int)SETTING_MSG.GET_CHANNEL_INFO_REQ_TEST);
                List<XMLChannelInfo> channelList = new List<XMLChannelInfo>();
                foreach (SimplifyChannelInfo sci in channels)
                {
                    // Channels already marked Downloaded are skipped, so the reply lists only
                    // channels not yet downloaded.
                    if (sci.Downloaded == true) continue;

                    XMLChannelInfo xmlci = new XMLChannelInfo();
                    xmlci.name = sci.Name;
                    xmlci.description = sci.Description;
                    xmlci.id = sci.CHGUID.ToString(); ;
                    // Appending "" turns Resource into a string; a null Resource becomes an empty
                    // string.
                    xmlci.resource = sci.Resource + "";
                    xmlci.pluginguid = sci.PluginGUID;
                    channelList.Add(xmlci);
                }
                DFXMLModule.Instance2.ChannelFileName = "";
                DFXMLModule.Instance2.ChannelInfoList = channelList;
                DFXMLModule.Instance2.PropertyName = "Channels";
                DFXMLModule.Instance2.IsCommand = false;
                DFXMLModule.Instance2.IsResponse = true;
                DFXMLModule.Instance2.IsResponseStatusOK = true;
                DFXMLModule.Instance2.Response_ID = id;
                DFXMLModule.Instance2.ResponseErrorCode = "500";
                DFXMLModule.Instance2.ResponseErrorMsg = "Connection Problem";
                string ChannelsXML = DFXMLModule.Instance2.ChannelString;
                // The channel XML is built here, and ChannelString is read after this call for the
                // send below.
                DFXMLModule.Instance2.SetChannelCollection();
                // The reply goes to the WParam target and carries the message id taken from LParam
                // as Response_ID.
                DFTM.ExecXMLNoThread(Marshal.PtrToStringAuto(m.WParam), DFXMLModule.Instance2.ChannelString);

            }
            else if (m.Msg == (int)(ALBUM_MSG.MSG_GET_ALBUM_INFO_REQ))
            {
                // WParam is the reply target and LParam the request's message id, as in the
                // channel branches.
                string pro = Marshal.PtrToStringAuto(m.WParam);
                string id = Marshal.PtrToStringAuto(m.LParam);
                AlbumInfoCollection albums = new AlbumInfoCollection();
                // Each loop pass overwrites albums, so with several entries the collection kept is
                // the one enumerated last, and Hashtable order is not defined. With no entries,
                // the empty collection created above gives an empty album list.
                Hashtable htable1 = (Hashtable)ServerDataFromDFTM((int)ALBUM_MSG.MSG_GET_ALBUM_INFO_REQ);
                foreach (DictionaryEntry keyvalue in htable1)
                {
                    albums = (AlbumInfoCollection)(keyvalue.Value);
                }

                List<XMLAlbumInfo> albumList = new List<XMLAlbumInfo>();
                foreach (AlbumInfo ai in albums)
                {
                    XMLAlbumInfo xmlai = new XMLAlbumInfo();
                    xmlai.account = ai.Account;
                    xmlai.name = ai.Title;
                    xmlai.description = ai.Description;
                    // The album's Id and AlbumGUID fill separate fields of the XML entry.
                    xmlai.id = ai.Id;
                    xmlai.guid = ai.AlbumGUID;
                    albumList.Add(xmlai);
                }
                DFXMLModule.Instance2.AlbumFileName = "";
                DFXMLModule.Instance2.AlbumInfoList = albumList;
                DFXMLModule.Instance2.IsCommand = false;

                DFXMLModule.Instance2.IsResponse = true;
                DFXMLModule.Instance2.IsResponseStatusOK = true;
                DFXMLModule.Instance2.PropertyName = "Albums";
                DFXMLModule.Instance2.Response_ID = id;
                // The album XML is built after all the response fields are set, and AlbumString is
                // read after this call.
                DFXMLModule.Instance2.SetAlbumCollection();
                string albumXML = DFXMLModule.Instance2.AlbumString;
                DFXMLModule.Instance2.GetResponseID();
                DFXMLModule.Instance2.GetResponseErrorMessage();
                // The reply goes to the WParam target.
                DFTM.ExecXMLNoThread(Marshal.PtrToStringAuto(m.WParam), DFXMLModule.Instance2.AlbumString);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_GET_GENERAL_SETTING_REQ))
            {
                // If the object returned is not a GeneralSetting, the as-cast yields null and the
                // Clone call throws NullReferenceException.
                GeneralSetting setting = (ServerDataFromDFTM((int)SETTING_MSG.MSG_GET_GENERAL_SETTING_REQ) as GeneralSetting).Clone();
                XMLGeneralInfo xmlge = new XMLGeneralInfo();
                // The reply carries only two values: the image interval as text, and the download
                // path placed in the name field.
                xmlge.playinterval = setting.ImageInterval + "";
                xmlge.name = setting.DownloadPath;
                // The answer to the frame's GET General (WParam its id, LParam the message id).
                DFXMLModule.Instance2.GeneralFileName = "";
                DFXMLModule.Instance2.IsResponse = true;
                DFXMLModule.Instance2.PropertyName = "General";
                // The reply reuses the frame's message id from LParam so it can be paired with the
                // request.
                DFXMLModule.Instance2.Response_ID = Marshal.PtrToStringAuto(m.LParam);
                DFXMLModule.Instance2.GeneralInfo = xmlge;
                DFXMLModule.Instance2.SetGeneralSetting();
                string settingsXML = DFXMLModule.Instance2.GeneralString;
                // The reply to the frame is sent at this point, before the builder is reused below
                // for a channel command.
                DFTM.ExecXMLNoThread(Marshal.PtrToStringAuto(m.WParam), settingsXML);
                DFXMLModule.Instance2.GetGeneralSetting();
                DFXMLModule.Instance2.GetCommandID();
                DFXMLModule.Instance2.GetCommandType();

                // The same shared builder is now set up as a channel GET command, with IsCommand
                // true and IsSET false.
                DFXMLModule.Instance2.ChannelFileName = "";
                DFXMLModule.Instance2.IsCommand = true;
                DFXMLModule.Instance2.IsSET = false;
                DFXMLModule.Instance2.SetChannelCollection();

                // The stored generalsetting field is replaced with this copy.
                // MSG_SET_GENERAL_SETTING_REQ later diffs new settings against it.
                generalsetting = setting.Clone();
                string channelsXML = DFXMLModule.Instance2.ChannelString;
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_GET_GENERAL_INFO_REQ))
            {
                Hashtable nowPlaying = (Hashtable)ServerDataFromDFTM((int)SETTING_MSG.MSG_GET_GENERAL_INFO_REQ);//取得目前Play的channel和album而已，千萬不要回傳當前的generalsettings，當前general sytting另有協議使用。
                Marshal.PtrToStringAuto(m.WParam);
                string message_id = Marshal.PtrToStringAuto(m.LParam);
                XMLGeneralInfo xmlge = new XMLGeneralInfo();
                // The hashtable indexer returns null for a missing key, so any missing entry
                // leaves that field null instead of throwing.
                xmlge.playlistid = (string)nowPlaying["PlaylistID"];
                xmlge.playlistname = (string)nowPlaying["PlaylistName"];
                xmlge.channelid = (string)nowPlaying["ChannelID"];
                xmlge.channelname = (string)nowPlaying["ChannelName"];
                xmlge.albumid = (string)nowPlaying["AlbumID"];
                xmlge.albumname = (string)nowPlaying["AlbumName"];
                DFXMLModule.Instance2.GeneralFileName = "";
                DFXMLModule.Instance2.GeneralInfo = xmlge;
                DFXMLModule.Instance2.IsCommand = false;
                DFXMLModule.Instance2.IsResponse = true;
                DFXMLModule.Instance2.IsResponseStatusOK = true;
                // The frame's message id from LParam becomes the Response_ID of this "Playing"
                // reply.
                DFXMLModule.Instance2.Response_ID = message_id;
                DFXMLModule.Instance2.ResponseErrorCode = "500";
                DFXMLModule.Instance2.ResponseErrorMsg = "Connection Problem";
                DFXMLModule.Instance2.PropertyName = "Playing";
                string generalXML = DFXMLModule.Instance2.GeneralString;
                DFXMLModule.Instance2.SetGeneralSetting();
                // The reply is sent with ExecXML to the WParam target, while the earlier GET
                // replies use ExecXMLNoThread.
                DFTM.ExecXML(Marshal.PtrToStringAuto(m.WParam), DFXMLModule.Instance2.GeneralString);
                // PropertyName is cleared on the shared builder after the send. Other branches set
                // it again before their own builds.
                DFXMLModule.Instance2.PropertyName = "";

                Console.WriteLine("qweqweqwe");

            }
            else if (m.Msg == (int)SETTING_MSG.MSG_XMLPARSER)//處理TP送來的XML
            {
                // The single-entry table maps the WParam string to the LParam string, and that
                // pair is the input ParseXML receives.
                Hashtable forParser = new Hashtable();
                forParser.Add(Marshal.PtrToStringAuto(m.WParam), Marshal.PtrToStringAuto(m.LParam));
                ParseXML(forParser);
            }
            else if (m.Msg == (int)(DEVICE_MSG.DEVICE_LIST_REQ))
            {

                // The device search is only started here. The list reply comes later, through
                // WM_LIST_DEVICE_RES.
                DFTM.GetDeviceListInfo();
            }
            else if (m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_LIST_DEVICE_RES)
            {
                ;
                // DFTM's device entries are converted into the StructureDefine form that is sent
                // back with DEVICE_LIST_RES.
                List<DigitalFrame.StructureDefine.DeviceInfo> deviceList = new List<DigitalFrame.StructureDefine.DeviceInfo>();
                List<DigitalFrameTerminal.DeviceInfo> l = new List<DigitalFrameTerminal.DeviceInfo>();
                l.AddRange(DFTM.DeviceInfoList.ToArray());
                foreach (DigitalFrameTerminal.DeviceInfo di in l)
                {
                    // Only entries with IsFound set are copied into the reply list, so devices not
                    // found by the search are left out.
                    if (di == null || di.IsFound == true)
                    {
                        DigitalFrame.StructureDefine.DeviceInfo listEntry = new DigitalFrame.StructureDefine.DeviceInfo();
                        listEntry.DeviceName = di.DeviceName;
                        listEntry.DeviceType = di.DeviceType;
                        listEntry.IPAddress = di.IPAddress;
                        listEntry.IsTransmit = di.IsTransmit;
                        listEntry.IsFound = di.IsFound;
                        listEntry.IsConnect = di.IsConnect;
                        // Angle is carried as its ToString text, and the device Guid becomes
                        // DeviceID.
                        listEntry.Angle = di.Angle.ToString();
                        listEntry.Resolution = di.Resolution;
                        listEntry.DeviceID = di.Guid;
                        listEntry.IsFound = di.IsFound;
                        listEntry.FirmwareVersion = di.FirmwareVersion;
                        deviceList.Add(listEntry);
                    }
                }
                // The whole converted list is handed to DFTM in one DEVICE_LIST_RES message, even
                // when it is empty.
                SendMsgExToDFTM((int)(DEVICE_MSG.DEVICE_LIST_RES), deviceList, (int)SENDER.UI, (int)RECEIVER.DFTM, null, null);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_CONNECT_DEVICE_REQ))
            {

                // The device id for a connect request comes from ServerDataFromDFTM, not from
                // WParam.
                string id = ((string)ServerDataFromDFTM((int)(SETTING_MSG.MSG_CONNECT_DEVICE_REQ)));
                // The info timer is stopped before linking starts.
                CheckGetInfoTimer.Stop();
                // LinkDevicebyGUID runs on a background thread, so the window procedure returns at
                // once and the map cleanup below runs alongside the link.
                new Thread((ThreadStart)delegate
                {
                    DFTM.LinkDevicebyGUID(id);
                })
                { IsBackground = true }.Start();
                // Matching keys are collected first and removed afterwards, because removing from
                // a Hashtable while enumerating it throws InvalidOperationException. Every pending
                // card command for this device is dropped.
                if (m_cardcmd_deviceid.ContainsValue(id))
                {
                    List<object> keylist = new List<object>();
                    foreach (DictionaryEntry key in m_cardcmd_deviceid)
                    {
                        if ((string)key.Value == id)
                            keylist.Add(key.Key);
                    }
                    foreach (object key in keylist)
                        m_cardcmd_deviceid.Remove(key);
                }

                // The loop keeps only the last matching key, so one channel command entry for this
                // device is removed per pass.
                if (m_channelcmdid_deviceid.ContainsValue(id))
                {
                    object cmdid = null;
                    foreach (DictionaryEntry key in m_channelcmdid_deviceid)
                    {
                        if ((string)key.Value == id)
                            cmdid = key.Key;
                    }
                    m_channelcmdid_deviceid.Remove(cmdid);
                }

                // The device's card channel list is dropped, so a later sync size request falls
                // back to the set of all downloaded channels.
                if (m_deviceid_cardchannellist.ContainsKey(id))
                    m_deviceid_cardchannellist.Remove(id);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_CONNECT_DEVICE_RES))
            {
                // WParam carries the device id and LParam the result status as a string.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                CheckGetInfoTimer.Stop();
                string msgType = Marshal.PtrToStringAuto(m.LParam);
                // Pending card commands, the last matching channel command and the card channel
                // list are cleared for this device before the status is examined.
                if (m_cardcmd_deviceid.ContainsValue(deviceid))
                {
                    List<object> keylist = new List<object>();
                    foreach (DictionaryEntry key in m_cardcmd_deviceid)
                    {
                        if ((string)key.Value == deviceid)
                            keylist.Add(key.Key);
                    }
                    foreach (object key in keylist)
                        m_cardcmd_deviceid.Remove(key);
                }

                if (m_channelcmdid_deviceid.ContainsValue(deviceid))
                {
                    object cmdid = null;
                    foreach (DictionaryEntry key in m_channelcmdid_deviceid)
                    {
                        if ((string)key.Value == deviceid)
                            cmdid = key.Key;
                    }
                    m_channelcmdid_deviceid.Remove(cmdid);
                }

                if (m_deviceid_cardchannellist.ContainsKey(deviceid))
                    m_deviceid_cardchannellist.Remove(deviceid);

                // A status of "0" starts GetGeneralSettingThread with the device id as its
                // argument.
                if (msgType == "0")
                {
                    new Thread(GetGeneralSettingThread) { IsBackground = true }.Start(deviceid);
                }
                else if (msgType == ((int)MSG_STATUS.UNEXPECTED_ERROR).ToString())
                {
                }
                else if (msgType == ((int)MSG_STATUS.AUTHENTICATION_FAIL).ToString())
                {
                    // On an authentication failure, each DFTM entry whose Guid matches is cleaned
                    // up, reported and disconnected.
                    List<DeviceInfo> l = new List<DeviceInfo>();
                    l.AddRange(DFTM.DeviceInfoList.ToArray());
                    foreach (DeviceInfo di in l)
                    {
                        if (di.Guid == deviceid)
                        {
                            if (m_cardcmd_deviceid.ContainsValue(deviceid))
                            {
                                // Here only one card command key, the last one matched, is
                                // removed, unlike the collect-then-remove loops above.
                                object id = null;
                                foreach (DictionaryEntry key in m_cardcmd_deviceid)
                                {
                                    if ((string)key.Value == deviceid)
                                    {
                                        id = key.Key;
                                    }
                                }
                                m_cardcmd_deviceid.Remove(id);
                            }
                            if (m_channelcmdid_deviceid.ContainsValue(deviceid))
                            {
                                object id = null;
                                foreach (DictionaryEntry key in m_channelcmdid_deviceid)
                                {
                                    if ((string)key.Value == deviceid)
                                    {
                                        id = key.Key;
                                    }
                                }
                                m_channelcmdid_deviceid.Remove(id);
                            }

                            if (m_deviceid_cardchannellist.ContainsKey(deviceid))
                                m_deviceid_cardchannellist.Remove(deviceid);

                            // DEVICE_IP_PASSWORD_INCORRECT carries the converted device info and
                            // is addressed to RECEIVER.UI. The device is disconnected only after
                            // that report.
                            SendMsgExToDFTM((int)(DEVICE_MSG.DEVICE_IP_PASSWORD_INCORRECT), DFTMStructConvertToDigitalFrameStructureDefine(di), (int)SENDER.UI, (int)RECEIVER.UI, null, null);
                            DFTM.DisconnectDevice(deviceid);
                        }
                    }
                }
                else
                {
                    // Any other status disconnects the device first and then cleans up its
                    // entries.
                    DFTM.DisconnectDevice(deviceid);
                    List<DeviceInfo> l = new List<DeviceInfo>();
                    l.AddRange(DFTM.DeviceInfoList.ToArray());
                    foreach (DeviceInfo di in l)
                    {
                        if (di.Guid == deviceid)
                        {
                            if (m_cardcmd_deviceid.ContainsValue(deviceid))
                            {
                                object id = null;
                                foreach (DictionaryEntry key in m_cardcmd_deviceid)
                                {
                                    if ((string)key.Value == deviceid)
                                    {
                                        id = key.Key;
                                    }
                                }
                                m_cardcmd_deviceid.Remove(id);
                            }
                            if (m_channelcmdid_deviceid.ContainsValue(deviceid))
                            {
                                object id = null;
                                foreach (DictionaryEntry key in m_channelcmdid_deviceid)
                                {
                                    if ((string)key.Value == deviceid)
                                    {
                                        id = key.Key;
                                    }
                                }
                                m_channelcmdid_deviceid.Remove(id);
                            }

                            if (m_deviceid_cardchannellist.ContainsKey(deviceid))
                                m_deviceid_cardchannellist.Remove(deviceid);

                            // A one-item list holding a table with the device's Type, GUID and
                            // Name is passed to DFTM.SetData.
                            Hashtable h = new Hashtable();
                            h.Add("Type", di.DeviceType);
                            h.Add("GUID", deviceid);
                            h.Add("Name", di.DeviceName);
                            List<Hashtable> lh = new List<Hashtable>();
                            lh.Add(h);
                            DFTM.SetData(lh);
                        }
                    }
                    // The conflict report is sent even when no DFTM entry matched. It maps the
                    // device id to DEVICE_NOT_MATCHING.
                    Hashtable conflict = new Hashtable();
                    conflict.Add(deviceid, (int)DEVICE_STATUS.DEVICE_NOT_MATCHING);
                    SendMsgExToDFTM((int)(DEVICE_MSG.DEVICE_CONFLICT), conflict, (int)SENDER.UI, (int)RECEIVER.UI, null, null);
                }

            }
            else if (m.Msg == (int)(DEVICE_MSG.DEVICE_DISCONNECT_REQ))
            {

                // For this request the device id comes from WParam, while the connect and unpair
                // requests fetch it from ServerDataFromDFTM.
                string id = Marshal.PtrToStringAuto(m.WParam);
                // Every pending card command for the device is removed with the
                // collect-then-remove pattern.
                if (m_cardcmd_deviceid.ContainsValue(id))
                {
                    List<object> keylist = new List<object>();
                    foreach (DictionaryEntry key in m_cardcmd_deviceid)
                    {
                        if ((string)key.Value == id)
                            keylist.Add(key.Key);
                    }
                    foreach (object key in keylist)
                        m_cardcmd_deviceid.Remove(key);
                }

                if (m_channelcmdid_deviceid.ContainsValue(id))
                {
                    object cmdid = null;
                    foreach (DictionaryEntry key in m_channelcmdid_deviceid)
                    {
                        if ((string)key.Value == id)
                            cmdid = key.Key;
                    }
                    m_channelcmdid_deviceid.Remove(cmdid);
                }

                if (m_deviceid_cardchannellist.ContainsKey(id))
                    m_deviceid_cardchannellist.Remove(id);

                // A settings read is started for the device on a background thread.
                new Thread(GetGeneralSettingThread) { IsBackground = true }.Start(id);
                // Stop followed by Start restarts the timer's interval from zero even if it was
                // already running.
                CheckGetInfoTimer.Stop();
                CheckGetInfoTimer.Start();
                // The device is added to m_wait_deviceid. DEVICE_REMOVE drains this list and stops
                // CheckGetInfoTimer once it is empty.
                m_wait_deviceid.Add(id);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_DISCONNECT_DEVICE_RES))
            {
                // The WParam device id selects the DFTM entry whose fields are copied into a fresh
                // cache record.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                DigitalFrame.StructureDefine.DeviceInfo di = new DigitalFrame.StructureDefine.DeviceInfo();
                List<DeviceInfo> l = new List<DeviceInfo>();
                l.AddRange(DFTM.DeviceInfoList.ToArray());
                foreach (DeviceInfo dd in l)
                {
                    if (dd.Guid == deviceid)
                    {
                        di.DeviceName = dd.DeviceName;
                        di.DeviceType = dd.DeviceType;
                        di.IPAddress = dd.IPAddress;
                        di.CardInuse = dd.PhotoLibLocation;
                        di.IsTransmit = dd.IsTransmit;
                        di.IsFound = dd.IsFound;
                        di.IsConnect = dd.IsConnect;
                        di.Angle = dd.Angle.ToString();
                        di.Resolution = dd.Resolution;
                        di.DeviceID = dd.Guid;
                        di.FirmwareVersion = dd.FirmwareVersion;
                        // Cards already cached for the device are carried over. An empty list is
                        // used when there is no cache entry or its CardInfos is null, so consumers
                        // never see null here.
                        if (!m_deviceid_deviceinfo.ContainsKey(deviceid) || (m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).CardInfos == null)
                            di.CardInfos = new List<DigitalFrame.StructureDefine.CardInfo>();
                        else
                            di.CardInfos = (m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).CardInfos;

                        // Photo library channels follow the same rule as the cards: the cached
                        // collection is kept, or an empty one is used.
                        if (!m_deviceid_deviceinfo.ContainsKey(deviceid) || (m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).PhotoLibraryChannels == null)
                            di.PhotoLibraryChannels = new DigitalFrame.StructureDefine.SimplifyChannelInfoCollection();
                        else
                            di.PhotoLibraryChannels = (m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).PhotoLibraryChannels;

                        di.CardName = dd.CardName;
                    }
                }
                // The record is stored even when no DFTM entry matched; in that case the cache
                // holds a blank DeviceInfo under this id.
                if (!m_deviceid_deviceinfo.ContainsKey(deviceid))
                    m_deviceid_deviceinfo.Add(deviceid, di);
                else
                    m_deviceid_deviceinfo[deviceid] = di;
            }
            else if (m.Msg == (int)(DEVICE_MSG.DEVICE_UNPAIR_REQ))
            {

                // For unpairing, the timer is stopped before the id is fetched.
                CheckGetInfoTimer.Stop();
                string id = ((string)ServerDataFromDFTM((int)DEVICE_MSG.DEVICE_UNPAIR_REQ));
                // UnpairDevice is called on the UI thread and finishes before the maps are
                // cleaned. Connect and disconnect-all use a background thread instead.
                DFTM.UnpairDevice(id);
                if (m_cardcmd_deviceid.ContainsValue(id))
                {
                    List<object> keylist = new List<object>();
                    foreach (DictionaryEntry key in m_cardcmd_deviceid)
                    {
                        if ((string)key.Value == id)
                            keylist.Add(key.Key);
                    }
                    foreach (object key in keylist)
                        m_cardcmd_deviceid.Remove(key);
                }

                if (m_channelcmdid_deviceid.ContainsValue(id))
                {
                    object cmdid = null;
                    foreach (DictionaryEntry key in m_channelcmdid_deviceid)
                    {
                        if ((string)key.Value == id)
                            cmdid = key.Key;
                    }
                    m_channelcmdid_deviceid.Remove(cmdid);
                }

                if (m_deviceid_cardchannellist.ContainsKey(id))
                    m_deviceid_cardchannellist.Remove(id);
            }
            else if (m.Msg == (int)(DEVICE_MSG.DEVICE_DISCONNECT_ALL_RES))
            {
                // The id comes from ServerDataFromDFTM, and the disconnect runs on a background
                // thread while the maps are cleaned below.
                string id = ((string)ServerDataFromDFTM((int)(DEVICE_MSG.DEVICE_DISCONNECT_ALL_RES)));

                CheckGetInfoTimer.Stop();
                new Thread((ThreadStart)delegate
                {
                    DFTM.DisconnectDevice(id);
                })
                { IsBackground = true }.Start();
                if (m_cardcmd_deviceid.ContainsValue(id))
                {
                    List<object> keylist = new List<object>();
                    foreach (DictionaryEntry key in m_cardcmd_deviceid)
                    {
                        if ((string)key.Value == id)
                            keylist.Add(key.Key);
                    }
                    foreach (object key in keylist)
                        m_cardcmd_deviceid.Remove(key);
                }

                if (m_channelcmdid_deviceid.ContainsValue(id))
                {
                    object cmdid = null;
                    foreach (DictionaryEntry key in m_channelcmdid_deviceid)
                    {
                        if ((string)key.Value == id)
                            cmdid = key.Key;
                    }
                    m_channelcmdid_deviceid.Remove(cmdid);
                }

                if (m_deviceid_cardchannellist.ContainsKey(id))
                    m_deviceid_cardchannellist.Remove(id);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_GET_FIRMWARE_VERSION_RES))
            {

                // The unboxing cast throws InvalidCastException unless the data is a boxed int.
                int version = (int)ServerDataFromDFTM((int)SETTING_MSG.MSG_GET_FIRMWARE_VERSION_RES);
                string version_status = string.Empty;
                // Each known ErrorMsg value is turned into its enum name. For example, a value
                // equal to SERVER_BUSY gives "SERVER_BUSY", and any value not listed gives
                // "Unknown Message!".
                switch (version)
                {
                    case (int)DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.INVALID_XML:
                        version_status = DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.INVALID_XML.ToString();
                        break;
                    case (int)DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.NULL_XML:
                        version_status = DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.NULL_XML.ToString();
                        break;
                    case (int)DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.VERSION_ERROR:
                        version_status = DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.VERSION_ERROR.ToString();
                        break;
                    case (int)DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.UNEXPECTED_ERROR:
                        version_status = DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.UNEXPECTED_ERROR.ToString();
                        break;
                    case (int)DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.UNSUPPORTED_INTERFACE:
                        version_status = DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.UNSUPPORTED_INTERFACE.ToString();
                        break;
                    case (int)DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.UNSUPPORTED_CONTENT:
                        version_status = DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.UNSUPPORTED_CONTENT.ToString();
                        break;
                    case (int)DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.SERVER_BUSY:
                        version_status = DigitalFrame.MessageDefine.ErrorCode.ErrorMsg.SERVER_BUSY.ToString();
                        break;
                    default:
                        version_status = "Unknown Message!";
                        break;
                }
                DFXMLModule.Instance2.GeneralFileName = "";
                DFXMLModule.Instance2.PropertyName = "Playing";
                DFXMLModule.Instance2.IsCommand = false;
                DFXMLModule.Instance2.IsResponse = true;
                // The firmware result is reported as a failed "Playing" response, with the number
                // as its error code and the name chosen above as its message.
                DFXMLModule.Instance2.IsResponseStatusOK = false;
                // No request id comes with this message, so a fresh GUID serves as Response_ID.
                DFXMLModule.Instance2.Response_ID = Guid.NewGuid().ToString();
                DFXMLModule.Instance2.ResponseErrorCode = version + "";
                DFXMLModule.Instance2.ResponseErrorMsg = version_status;
                DFXMLModule.Instance2.SetGeneralSetting();
                // The error reply goes to the id string held in WParam.
                DFTM.ExecXML(Marshal.PtrToStringAuto(m.WParam), DFXMLModule.Instance2.GeneralString);
                DFXMLModule.Instance2.PropertyName = "";
            }
            else if (m.Msg == (int)(DEVICE_MSG.MSG_ALARM))
            {
                // The alarm list from DFTM is passed on to SetData unchanged.
                List<Hashtable> list2 = (List<Hashtable>)ServerDataFromDFTM((int)(DEVICE_MSG.MSG_ALARM));
                DFTM.SetData(list2);
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_GET_UPDATE_RES)
            {

                // The device id is in WParam and the message id in LParam. The device is marked as
                // syncing before the channel list is read.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                string msgid = Marshal.PtrToStringAuto(m.LParam);
                DFTM.SetSyncStatus(deviceid, true);

                SimplifyChannelInfoCollection syncChannels = (SimplifyChannelInfoCollection)ServerDataFromDFTM((int)(SETTING_MSG.MSG_GET_UPDATE_RES));
                // WM_DEVICE_UPDATE_DATA is addressed with the device id itself as receiver and "0"
                // as its extra value.
                SendMsgExToDFTM((int)(DEVICE_MSG.WM_DEVICE_UPDATE_DATA), null, (int)SENDER.UI, deviceid, "0", null);
                // The list is stored only when it has channels. An empty result leaves any list
                // stored earlier for the device in place.
                if (syncChannels.Count > 0)
                {
                    if (!m_deviceid_syncchannels.ContainsKey(deviceid))
                        m_deviceid_syncchannels.Add(deviceid, syncChannels);
                    else
                        m_deviceid_syncchannels[deviceid] = syncChannels;
                }
                // The device is sent a Sync SET command with syncsize "0" and a fresh command id.
                XMLGeneralInfo temp = new XMLGeneralInfo();
                temp.syncsize = "0";
                DFXMLModule.Instance2.GeneralFileName = "";
                DFXMLModule.Instance2.IsCommand = true;
                DFXMLModule.Instance2.IsResponse = false;
                DFXMLModule.Instance2.IsSET = true;
                DFXMLModule.Instance2.PropertyName = "Sync";
                DFXMLModule.Instance2.Command_ID = Guid.NewGuid().ToString();
                DFXMLModule.Instance2.GeneralInfo = temp;
                DFXMLModule.Instance2.SetGeneralSetting();
                DFTM.ExecXML(deviceid, DFXMLModule.Instance2.GeneralString);
                DFXMLModule.Instance2.PropertyName = "";

                // The thread status is reset to Thread_PLAY for a fresh sync, whether or not an
                // entry existed.
                if (!m_deviceid_threadstatus.ContainsKey(deviceid))
                    m_deviceid_threadstatus.Add(deviceid, SyncThreadStatus.Thread_PLAY);
                else
                    m_deviceid_threadstatus[deviceid] = SyncThreadStatus.Thread_PLAY;
                // A finished sync thread's entry is dropped here, because MSG_GET_UPDATE_CMD
                // records a new thread only when no entry exists for the device.
                if (m_deviceid_thread.Count > 0 && (m_deviceid_thread.ContainsKey(deviceid)) && !((Thread)m_deviceid_thread[deviceid]).IsAlive)
                    m_deviceid_thread.Remove(deviceid);
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_GET_UPDATE_ACK)
            {
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_SYNC_STATUS_REQ)
            {
                // The device is marked as syncing, and the request is passed on to DFTM with the
                // device id.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                DFTM.SetSyncStatus(deviceid, true);
                SendMsgExToDFTM((int)SETTING_MSG.MSG_SYNC_STATUS_REQ, null, (int)SENDER.UI, (int)RECEIVER.DFTM, deviceid, null);
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_GET_SYNC_SIZE_REQ)
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                // The table is expected to hold the channel collection as key and the
                // GeneralSetting as value. With several entries, the last one enumerated wins.
                Hashtable syncData = (Hashtable)ServerDataFromDFTM((int)SETTING_MSG.MSG_GET_SYNC_SIZE_REQ);
                SimplifyChannelInfoCollection allChannels = new SimplifyChannelInfoCollection();
                foreach (DictionaryEntry entry in syncData)
                {
                    allChannels = (SimplifyChannelInfoCollection)entry.Key;
                    generalsetting = (entry.Value as GeneralSetting).Clone();
                }
                SimplifyChannelInfoCollection syncChannels = new SimplifyChannelInfoCollection();
                SimplifyChannelInfoCollection cardChannels = new SimplifyChannelInfoCollection();
                // The card channel list recorded for the device, if any, decides which channels
                // are synced.
                if (m_deviceid_cardchannellist.Count > 0 && m_deviceid_cardchannellist.ContainsKey(deviceid))
                    cardChannels = (SimplifyChannelInfoCollection)m_deviceid_cardchannellist[deviceid];
                int syncSize = 0;
                // Without a card list, every downloaded channel is synced. Worked case: all
                // channels A (size 100, downloaded), B (250, downloaded) and C (40, not
                // downloaded) give the set A and B with syncSize 350.
                if (cardChannels.Count == 0)
                {
                    foreach (SimplifyChannelInfo sci in allChannels)
                    {
                        if (sci.Downloaded)
                        {
                            // The flag is set on the channel objects taken from DFTM's collection,
                            // so that collection sees the flag too.
                            sci.IsSyncToDevice = true;
                            syncChannels.Add(sci);
                            // Size must be an integer string; int.Parse throws FormatException
                            // otherwise.
                            syncSize += int.Parse(sci.Size);
                        }
                    }
                }
                // With a card list, channels are matched by CHGUID whether or not they are
                // downloaded. A card list of A and C, with the sizes above, gives syncSize 140. A
                // GUID that appears twice in the card list is added twice.
                foreach (SimplifyChannelInfo cardChannel in cardChannels)
                {
                    foreach (SimplifyChannelInfo sci in allChannels)
                    {
                        if (sci.CHGUID == cardChannel.CHGUID)
                        {
                            sci.IsSyncToDevice = true;
                            syncChannels.Add(sci);
                            syncSize += int.Parse(sci.Size);
                        }
                    }
                }
                // The chosen channels replace any list stored earlier for the device, even when no
                // channel was chosen.
                if (m_deviceid_syncchannels.Count > 0 && m_deviceid_syncchannels.ContainsKey(deviceid))
                    m_deviceid_syncchannels[deviceid] = syncChannels;
                else
                    m_deviceid_syncchannels.Add(deviceid, syncChannels);
                // The total size goes to the device as the syncsize of a Sync SET command.
                XMLGeneralInfo temp = new XMLGeneralInfo();
                temp.syncsize = syncSize.ToString();
                DFXMLModule.Instance2.GeneralFileName = "";
                DFXMLModule.Instance2.IsCommand = true;
                DFXMLModule.Instance2.IsResponse = false;
                DFXMLModule.Instance2.IsSET = true;
                DFXMLModule.Instance2.PropertyName = "Sync";
                DFXMLModule.Instance2.Command_ID = Guid.NewGuid().ToString();
                DFXMLModule.Instance2.GeneralInfo = temp;
                DFXMLModule.Instance2.SetGeneralSetting();
                DFTM.ExecXML(deviceid, DFXMLModule.Instance2.GeneralString);
                DFXMLModule.Instance2.PropertyName = "";
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_GET_UPDATE_CMD)
            {

                // The device id names the thread and is passed to SyncThread as its argument.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                Thread thread = new Thread(new ParameterizedThreadStart(o =>
                {
                    //sleep 10秒，確定server進入wait狀態
                    Thread.Sleep(10000);
                    SyncThread(o);
                }));
                thread.Name = deviceid;
                thread.IsBackground = true;
                // Status is set to Thread_PLAY before the thread starts.
                if (!m_deviceid_threadstatus.ContainsKey(deviceid))
                    m_deviceid_threadstatus.Add(deviceid, SyncThreadStatus.Thread_PLAY);
                else
                    m_deviceid_threadstatus[deviceid] = SyncThreadStatus.Thread_PLAY;
                // A new thread is recorded only when the device has no entry. Otherwise it still
                // starts, but the REMOVE handlers act on the thread already recorded.
                if (!m_deviceid_thread.ContainsKey(deviceid))
                    m_deviceid_thread.Add(deviceid, thread);
                // The thread is started after it has been registered, so the remove handlers can
                // find it.
                thread.Start(deviceid);
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_GET_MONACO_STATUS)
            {

                // The device's last cached state is read first. Defaults of connected, not
                // transmitting and no angle apply when it has no cache entry.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                bool isTransmit = false;
                string angle = "";
                bool isConnect = true;
                ICollection iCollection = m_deviceid_deviceinfo.Values;
                foreach (DigitalFrame.StructureDefine.DeviceInfo dd in iCollection)
                {
                    if (dd.DeviceID == deviceid)
                    {
                        isTransmit = dd.IsTransmit;
                        angle = dd.Angle;
                        isConnect = dd.IsConnect;
                        break;
                    }
                }
                DigitalFrame.StructureDefine.DeviceInfo di = new DigitalFrame.StructureDefine.DeviceInfo();
                List<DeviceInfo> l = new List<DeviceInfo>();
                l.AddRange(DFTM.DeviceInfoList.ToArray());
                foreach (DeviceInfo dd in l)
                {
                    // Nothing happens unless the device is in DFTM's list and already has a cache
                    // entry.
                    if (dd.Guid == deviceid && (m_deviceid_deviceinfo.Count) > 0 && (m_deviceid_deviceinfo.ContainsKey(deviceid)))
                    {
                        di.DeviceName = dd.DeviceName;
                        di.DeviceType = dd.DeviceType;
                        di.IPAddress = dd.IPAddress;
                        // A transmitting device whose connect flag differs from the cache, or
                        // which the cache shows as not transmitting, gets DEVICE_CONNECT_REQ.
                        // Worked case: cache IsTransmit false, device IsTransmit true, so
                        // DEVICE_CONNECT_REQ is sent and the angle test is skipped.
                        if ((dd.IsConnect != isConnect && dd.IsTransmit == true) || (isTransmit == false && dd.IsTransmit == true))
                        {
                            SendMsgExToDFTM((int)DEVICE_MSG.DEVICE_CONNECT_REQ, null, (int)SENDER.UI, (int)RECEIVER.DFTM, null, null);
                        }
                        else if ((dd.Angle.ToString() != angle && dd.IsTransmit == true) || (m_GetAngleInfo && dd.IsTransmit == true))
                        {
                            SendMsgExToDFTM((int)DEVICE_MSG.DEVICE_ANGLE_RES, null, (int)SENDER.UI, (int)RECEIVER.DFTM, null, null);
                        }
                        else
                        {
                            Console.WriteLine("zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz");
                        }
                        di.IsTransmit = dd.IsTransmit;
                        di.IsFound = dd.IsFound;
                        di.IsConnect = dd.IsConnect;
                        di.Angle = dd.Angle.ToString();
                        di.Resolution = dd.Resolution;
                        di.DeviceID = dd.Guid;
                        di.CardInuse = dd.PhotoLibLocation;
                        di.FirmwareVersion = dd.FirmwareVersion;
                        // Cards, card names and photo library channels are taken from the old
                        // cache entry, each replaced by an empty collection when null.
                        if ((m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).CardInfos != null)
                            di.CardInfos = (m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).CardInfos;
                        else
                            di.CardInfos = new List<DigitalFrame.StructureDefine.CardInfo>();

                        if ((m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).CardName != null)
                            di.CardName = (m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).CardName;
                        else
                            di.CardName = new List<string>();

                        if ((m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).PhotoLibraryChannels != null)
                            di.PhotoLibraryChannels = (m_deviceid_deviceinfo[deviceid] as DigitalFrame.StructureDefine.DeviceInfo).PhotoLibraryChannels;
                        else
                            di.PhotoLibraryChannels = new DigitalFrame.StructureDefine.SimplifyChannelInfoCollection();

                        if ((m_deviceid_deviceinfo.Count) > 0 && (m_deviceid_deviceinfo.ContainsKey(deviceid)))
                            m_deviceid_deviceinfo[deviceid] = di;
                        else
                            m_deviceid_deviceinfo.Add(deviceid, di);
                        // The refreshed record is broadcast with DEVICE_STATUS_CHANGED after the
                        // cache is updated, so listeners get the stored object.
                        SendMsgExToDFTM((int)DEVICE_MSG.DEVICE_STATUS_CHANGED, m_deviceid_deviceinfo[deviceid], (int)SENDER.UI, (int)RECEIVER.DFTM, null, null);
                        // A device that is now disconnected while its sync thread is alive gets
                        // REMOVE_SYNC_THREAD posted, with its id in unmanaged memory from
                        // StringToHGlobalAuto.
                        if (dd.IsConnect == false && m_deviceid_thread.Count > 0 && m_deviceid_thread.ContainsKey(dd.Guid) && ((Thread)(m_deviceid_thread[dd.Guid])).IsAlive == true)
                            PostMessage(DFTM.ServerHandle, (int)THREAD_COMMAND.REMOVE_SYNC_THREAD, Marshal.StringToHGlobalAuto(dd.Guid), IntPtr.Zero);
                        break;
                    }
                }
            }
            else if (m.Msg == (int)(DEVICE_MSG.DEVICE_REMOVE))
            {
                // Removing a device clears both the movingGallery and m_deleting flags before
                // anything else.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                DigitalFrame.StructureDefine.DeviceInfo di = new DigitalFrame.StructureDefine.DeviceInfo();
                List<DeviceInfo> l = new List<DeviceInfo>();
                l.AddRange(DFTM.DeviceInfoList.ToArray());
                movingGallery = false;
                m_deleting = false;
                foreach (DeviceInfo dd in l)
                {
                    if (dd.Guid == deviceid)
                    {
                        di.DeviceName = dd.DeviceName;
                        di.DeviceType = dd.DeviceType;
                        di.IPAddress = dd.IPAddress;
                        di.IsTransmit = dd.IsTransmit;
                        di.IsFound = dd.IsFound;
                        // The cached record is marked as not connected, whatever DFTM's entry
                        // says.
                        di.IsConnect = false;
                        di.Angle = dd.Angle.ToString();
                        di.Resolution = dd.Resolution;
                        di.DeviceID = dd.Guid;
                        di.FirmwareVersion = dd.FirmwareVersion;
                        if ((m_deviceid_deviceinfo.Count) > 0 && (m_deviceid_deviceinfo.ContainsKey(deviceid)))
                            m_deviceid_deviceinfo[deviceid] = di;
                        else
                            m_deviceid_deviceinfo.Add(deviceid, di);
                        SendMsgExToDFTM((int)DEVICE_MSG.DEVICE_STATUS_CHANGED, m_deviceid_deviceinfo[deviceid], (int)SENDER.UI, (int)RECEIVER.DFTM, null, null);
                        object del = null;
                        if (m_cardcmd_deviceid.ContainsValue(deviceid))
                        {
                            del = null;
                            foreach (DictionaryEntry key in m_cardcmd_deviceid)
                            {
                                if ((string)key.Value == deviceid)
                                {
                                    del = (string)key.Key;
                                    break;
                                }
                            }
                            if (del != null)
                                m_channelcmdid_deviceid.Remove(del);
                        }
                        if (m_channelcmdid_deviceid.ContainsValue(deviceid))
                        {
                            del = null;
                            foreach (DictionaryEntry key in m_channelcmdid_deviceid)
                            {
                                if ((string)key.Value == deviceid)
                                {
                                    del = (string)key.Key;
                                    break;
                                }
                            }
                            if (del != null)
                                m_channelcmdid_deviceid.Remove(del);
                        }
                        // The card channel list is found by scanning for the key and is then
                        // removed.
                        if ((m_deviceid_cardchannellist.Count) > 0 && (m_deviceid_cardchannellist.ContainsKey(deviceid)))
                        {
                            del = null;
                            foreach (DictionaryEntry key in m_deviceid_cardchannellist)
                            {
                                if ((string)key.Key == deviceid)
                                {
                                    del = (string)key.Key;
                                    break;
                                }
                            }
                            if (del != null)
                                m_deviceid_cardchannellist.Remove(del);
                        }
                        // A live sync thread for a disconnected device is told to stop through a
                        // posted REMOVE_SYNC_THREAD message.
                        if (dd.IsConnect == false && m_deviceid_thread.Count > 0 && m_deviceid_thread.ContainsKey(dd.Guid) && ((Thread)(m_deviceid_thread[dd.Guid])).IsAlive == true)
                            PostMessage(DFTM.ServerHandle, (int)THREAD_COMMAND.REMOVE_SYNC_THREAD, Marshal.StringToHGlobalAuto(dd.Guid), IntPtr.Zero);
                        break;
                    }
                }

                // A clone is iterated while the original is changed, which avoids the enumeration
                // exception and removes every card command for the device.
                Hashtable cardcmds = (Hashtable)m_cardcmd_deviceid.Clone();
                foreach (DictionaryEntry key in cardcmds)
                {
                    if ((string)key.Value == deviceid)
                        m_cardcmd_deviceid.Remove(key.Key);
                }
                // Every channel command for the device is removed the same way.
                Hashtable channelids = (Hashtable)m_channelcmdid_deviceid.Clone();
                foreach (DictionaryEntry key in channelids)
                {
                    if ((string)key.Value == deviceid)
                        m_channelcmdid_deviceid.Remove(key.Key);
                }

                // While the timer runs, the device is dropped from the waiting list, and the timer
                // stops once no device is left waiting.
                if (CheckGetInfoTimer.Enabled)
                {
                    if (m_wait_deviceid.Contains(deviceid))
                        m_wait_deviceid.Remove(deviceid);
                    if (m_wait_deviceid.Count == 0)
                        CheckGetInfoTimer.Stop();
                }
            }
            else if (m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_ARRIVAL)
            {
                // A USB frame plugged in (010, 016): the search opens it, and it shows what it is sent.
                DFTM.GetDeviceListInfo();
            }
            else if (m.Msg == DigitalFrame.MessageDefine.KeyEvent.WM_DEVICE_REMOVAL)
            {

                // This message carries the device id in LParam and the device type in WParam, the
                // reverse of most other handlers.
                string deviceid = Marshal.PtrToStringAuto(m.LParam);
                string deviceType = Marshal.PtrToStringAuto(m.WParam);
                // Both the id and the type go to DFTM with DEVICE_DISCONNECT_DFMC_REQ.
                SendMsgExToDFTM((int)DEVICE_MSG.DEVICE_DISCONNECT_DFMC_REQ, null, (int)SENDER.UI, (int)RECEIVER.DFTM, deviceid, deviceType);
                movingGallery = false;
                // A live sync thread for the device is stopped through a posted
                // REMOVE_SYNC_THREAD.
                if (m_deviceid_thread.Count > 0 && m_deviceid_thread.ContainsKey(deviceid) && ((Thread)(m_deviceid_thread[deviceid])).IsAlive == true)
                    PostMessage(DFTM.ServerHandle, (int)THREAD_COMMAND.REMOVE_SYNC_THREAD, Marshal.StringToHGlobalAuto(deviceid), IntPtr.Zero);
                // The device's entry is removed from DFTM's own list by index. Only the first
                // match is removed, then the loop stops.
                for (int i = 0; i < DFTM.DeviceInfoList.Count; i++)
                {
                    if (DFTM.DeviceInfoList[i].Guid == deviceid)
                    {
                        DFTM.DeviceInfoList.RemoveAt(i);
                        break;
                    }
                }
                // Every card and channel command tied to the device is cleared by iterating
                // clones.
                Hashtable cardcmds = (Hashtable)m_cardcmd_deviceid.Clone();
                foreach (DictionaryEntry key in cardcmds)
                {
                    if ((string)key.Value == deviceid)
                        m_cardcmd_deviceid.Remove(key.Key);
                }
                Hashtable channelids = (Hashtable)m_channelcmdid_deviceid.Clone();
                foreach (DictionaryEntry key in channelids)
                {
                    if ((string)key.Value == deviceid)
                        m_channelcmdid_deviceid.Remove(key.Key);
                }

            }
            else if (m.Msg == (int)THREAD_COMMAND.REQUEST_SUSPEND)
            {

                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                m_deviceid_threadstatus[deviceid] = (int)THREAD_STATUS.SUSPEND;
            }
            else if (m.Msg == (int)THREAD_COMMAND.REQUEST_RESUME)
            {

                // Resume applies only when a non-null thread is registered for the device.
                // Otherwise the return skips base.DefWndProc.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                if (m_deviceid_thread.Count != 0 && m_deviceid_thread.ContainsKey(deviceid) && m_deviceid_thread[deviceid] != null)
                {
                    m_deviceid_threadstatus[deviceid] = (int)THREAD_STATUS.CONTINUE;
                    // Resume is called only on a thread that is actually suspended, because
                    // Thread.Resume throws ThreadStateException otherwise.
                    if ((((Thread)(m_deviceid_thread[deviceid])).ThreadState & ThreadState.Suspended) == ThreadState.Suspended)
                        ((Thread)(m_deviceid_thread[deviceid])).Resume();
                    // DFTM is told the device's sync continues after the thread has been resumed.
                    DFTM.SyncAction(deviceid, (int)THREAD_STATUS.CONTINUE);
                }
                else
                    return;
            }
            else if (m.Msg == (int)THREAD_COMMAND.REMOVE_SYNC_THREAD)
            {

                int deleteres = 0;
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                // The device is marked as not syncing, and its status is set to REMOVED before
                // anything else, even when no thread is registered.
                DFTM.SetSyncStatus(deviceid, false);
                if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(deviceid))
                    m_deviceid_threadstatus.Add(deviceid, (int)THREAD_STATUS.REMOVED);
                else
                    m_deviceid_threadstatus[deviceid] = (int)THREAD_STATUS.REMOVED;
                // With no thread to stop, DFTM is told at once that removal is done, and the
                // handler returns.
                if (m_deviceid_thread.Count == 0 || !m_deviceid_thread.ContainsKey(deviceid) || m_deviceid_thread[deviceid] == null)
                {
                    SendMsgExToDFTM((int)THREAD_COMMAND.REMOVE_SYNC_THREAD, null, (int)SENDER.UI, (int)RECEIVER.DFTM, deviceid, null);
                    return;
                }
                // While a delete is in progress, the delete is stopped and the sync thread is left
                // alone.
                if (m_deleting)//停止刪除
                {
                    DFTM.StopDeleteChannel(deviceid);
                    return;
                }
                // The removal runs on a background thread because it spins until the device lock
                // is acquired. int.MaxValue is passed as the wait value on each try.
                new Thread((ParameterizedThreadStart)(o =>
                {
                    while (!DFTM.AcquireDeviceLock(deviceid, int.MaxValue))
                        ;
                    m_deviceid_threadstatus[deviceid] = (int)THREAD_STATUS.REMOVED;
                    // A suspended thread is resumed before it is aborted, because Thread.Abort
                    // throws ThreadStateException on a suspended thread.
                    if (m_deviceid_thread != null && m_deviceid_thread.Count > 0 && m_deviceid_thread.ContainsKey(deviceid) && ((((Thread)m_deviceid_thread[deviceid]).ThreadState & ThreadState.Suspended) == (ThreadState.Suspended)))
                        ((Thread)(m_deviceid_thread[deviceid])).Resume();
                    if (m_deviceid_thread != null && m_deviceid_thread.Count > 0)
                        ((Thread)(m_deviceid_thread[deviceid])).Abort();
                    // The device's sync channels and thread entry are dropped while the lock is
                    // held, and the lock is released afterwards.
                    m_deviceid_syncchannels.Remove(deviceid);
                    if (m_deviceid_thread != null && m_deviceid_thread.Count > 0)
                        m_deviceid_thread.Remove(deviceid);
                    while (!DFTM.ReleaseDeviceLock(deviceid, int.MaxValue))
                        ;
                    // After the lock is released, DFTM gets the REMOVED action, the removal is
                    // reported, and PREPARE is posted with the device id and an empty string.
                    deleteres = DFTM.SyncAction(deviceid, (int)THREAD_STATUS.REMOVED);
                    SendMsgExToDFTM((int)THREAD_COMMAND.REMOVE_SYNC_THREAD, null, (int)SENDER.UI, (int)RECEIVER.DFTM, deviceid, null);
                    PostMessage(DFTM.ServerHandle, (int)THREAD_COMMAND.PREPARE, Marshal.StringToHGlobalAuto(deviceid), Marshal.StringToHGlobalAuto(""));

                }))
                { IsBackground = true }.Start(deviceid);
            }
            else if (m.Msg == (int)THREAD_COMMAND.SYNC_START)
            {

                // SYNC_START records SUSPEND for the device and asks DFTM to suspend. The thread
                // itself is not touched here.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(deviceid))
                    m_deviceid_threadstatus.Add(deviceid, (int)THREAD_STATUS.SUSPEND);
                else
                    m_deviceid_threadstatus[deviceid] = (int)THREAD_STATUS.SUSPEND;
                SendMsgExToDFTM((int)THREAD_COMMAND.REQUEST_SUSPEND, null, (int)SENDER.UI, (int)RECEIVER.DFTM, deviceid, null);
            }
            else if (m.Msg == (int)THREAD_COMMAND.SYNC_END)
            {

                // SYNC_END records CONTINUE, resumes a suspended thread, and asks DFTM to resume.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(deviceid))
                    m_deviceid_threadstatus.Add(deviceid, (int)THREAD_STATUS.CONTINUE);
                else
                    m_deviceid_threadstatus[deviceid] = (int)THREAD_STATUS.CONTINUE;
                if (m_deviceid_thread.Count > 0 && m_deviceid_thread.ContainsKey(deviceid) && ((((Thread)m_deviceid_thread[deviceid]).ThreadState & ThreadState.Suspended) == (ThreadState.Suspended)))
                    ((Thread)(m_deviceid_thread[deviceid])).Resume();
                SendMsgExToDFTM((int)THREAD_COMMAND.REQUEST_RESUME, null, (int)SENDER.UI, (int)RECEIVER.DFTM, deviceid, null);
            }
            else if (m.Msg == (int)THREAD_COMMAND.REMOVE_SYNC_THREADS)
            {

                // Status is REMOVED before the background work starts.
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(deviceid))
                    m_deviceid_threadstatus.Add(deviceid, (int)THREAD_STATUS.REMOVED);
                else
                    m_deviceid_threadstatus[deviceid] = (int)THREAD_STATUS.REMOVED;
                new Thread((ParameterizedThreadStart)(o =>
                    {
                        // The lock is taken only when a thread is registered. After the wait, the
                        // map is checked again, since it may have been emptied meanwhile; in that
                        // case the lock is released and nothing else is done.
                        if (m_deviceid_thread.Count > 0 && m_deviceid_thread.ContainsKey(deviceid))
                        {
                            while (!DFTM.AcquireDeviceLock(deviceid, int.MaxValue))
                                ;
                            if (m_deviceid_thread == null || m_deviceid_thread.Count == 0)
                            {
                                while (!DFTM.ReleaseDeviceLock(deviceid, int.MaxValue))
                                    ;
                                return;
                            }
                            // Here only a suspended thread is resumed and aborted. A running
                            // thread keeps running, though its entry is still removed below.
                            if (m_deviceid_thread.Count > 0 && m_deviceid_thread.ContainsKey(deviceid) && (((((Thread)m_deviceid_thread[deviceid]).ThreadState & ThreadState.Suspended) == (ThreadState.Suspended))))
                            {
                                ((Thread)(m_deviceid_thread[deviceid])).Resume();
                                ((Thread)(m_deviceid_thread[deviceid])).Abort();
                            }
                            while (!DFTM.ReleaseDeviceLock(deviceid, int.MaxValue))
                                ;
                        }


                        if (m_deviceid_syncchannels.Count > 0 && m_deviceid_syncchannels.ContainsKey(deviceid))
                            m_deviceid_syncchannels.Remove(deviceid);
                        if (m_deviceid_thread.Count > 0 && m_deviceid_thread.ContainsKey(deviceid))
                            m_deviceid_thread.Remove(deviceid);
                        // DFTM is told the removal is done, and PREPARE is posted, as in
                        // REMOVE_SYNC_THREAD.
                        SendMsgExToDFTM((int)THREAD_COMMAND.REMOVE_SYNC_THREADS, null, (int)SENDER.UI, (int)RECEIVER.DFTM, deviceid, null);
                        PostMessage(DFTM.ServerHandle, (int)THREAD_COMMAND.PREPARE, Marshal.StringToHGlobalAuto(deviceid), Marshal.StringToHGlobalAuto(""));
                    }))
                { IsBackground = true }.Start(deviceid);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_SET_GENERAL_SETTING_REQ))
            {

                // The settings stored before this request are kept to diff against. A default
                // GeneralSetting is the baseline when none was stored.
                GeneralSetting originalSetting = new GeneralSetting();
                if (generalsetting != null)
                    originalSetting = generalsetting.Clone();
                string fromScreenSaverOptions = string.Empty;
                fromScreenSaverOptions = Marshal.PtrToStringAuto(m.WParam);
                // The new settings replace the stored ones before any check, so later diffs start
                // from them even when nothing is pushed.
                generalsetting = (ServerDataFromDFTM((int)SETTING_MSG.MSG_SET_GENERAL_SETTING_REQ) as GeneralSetting).Clone();
                // The resource culture follows the new language before the early return below, so
                // it changes even for screen saver option changes.
                global::DigitalFrameServer.Properties.Resources.Culture = new CultureInfo(generalsetting.Language);
                if (fromScreenSaverOptions != null && fromScreenSaverOptions == "1")
                    return;
                //do not send the setting to device, while change settings in Screen Sever Options
                XMLGeneralInfo changedInfo = new XMLGeneralInfo();
                bool isdifferent = false;
                // Each setting that changed to a usable value goes into changedInfo and sets
                // isdifferent. A zero interval and empty or null strings are ignored.
                if (generalsetting.ImageInterval != 0 && generalsetting.ImageInterval != originalSetting.ImageInterval)
                {
                    changedInfo.playinterval = generalsetting.ImageInterval + "";
                    isdifferent = true;
                }
                if (generalsetting.DownloadPath != null && generalsetting.DownloadPath != string.Empty && generalsetting.DownloadPath != originalSetting.DownloadPath)
                {
                    changedInfo.name = generalsetting.DownloadPath;
                    isdifferent = true;
                }
                // A language change fills changedInfo.language but does not set isdifferent. On its own
                // it therefore does not trigger the push below. Any language other than "en" or
                // "zh-TW" is sent as "0".
                if (generalsetting.Language != originalSetting.Language)
                {
                    if (generalsetting.Language == "en")
                        changedInfo.language = "0";
                    else if (generalsetting.Language == "zh-TW")
                        changedInfo.language = "1";
                    else
                        changedInfo.language = "0";
                }
                if (generalsetting.ChannelRepeat != originalSetting.ChannelRepeat)
                {
                    // ChannelRepeat is written in reverse: true becomes "0" and false becomes "1".
                    // ShowDateTime below follows the same rule, while SmartResize maps true to
                    // "1".
                    if (generalsetting.ChannelRepeat == true)
                        changedInfo.channelsrepeat = "0";
                    else
                        changedInfo.channelsrepeat = "1";
                    isdifferent = true;
                }
                if (generalsetting.ChannelInterval != originalSetting.ChannelInterval)
                {
                    if (generalsetting.ChannelInterval == 0)
                    { }
                    else
                    {
                        changedInfo.channelinterval = generalsetting.ChannelInterval + "";
                        isdifferent = true;
                    }
                }
                if (generalsetting.AutoRotate != originalSetting.AutoRotate && generalsetting.AutoRotate != null && generalsetting.AutoRotate != string.Empty)
                {
                    changedInfo.autorotate = generalsetting.AutoRotate;
                    isdifferent = true;
                }
                if (generalsetting.SmartResize != originalSetting.SmartResize)
                {
                    if (generalsetting.SmartResize == true)
                        changedInfo.zoomfit = "1";
                    else
                        changedInfo.zoomfit = "0";
                    isdifferent = true;
                }
                if (generalsetting.ZoomStatus != originalSetting.ZoomStatus && generalsetting.ZoomStatus != null && generalsetting.ZoomStatus != string.Empty)
                {
                    changedInfo.zoomstatus = generalsetting.ZoomStatus;
                    isdifferent = true;
                }
                if (generalsetting.DateFormat != originalSetting.DateFormat && generalsetting.DateFormat != null && generalsetting.DateFormat != string.Empty)
                {
                    changedInfo.dateFormat = generalsetting.DateFormat;
                    isdifferent = true;
                }
                if (generalsetting.TimeFormat != originalSetting.TimeFormat && generalsetting.TimeFormat != null && generalsetting.TimeFormat != string.Empty)
                {
                    changedInfo.timeFormat = generalsetting.TimeFormat;
                    isdifferent = true;
                }
                if (generalsetting.ShowDateTime != originalSetting.ShowDateTime)
                {
                    if (generalsetting.ShowDateTime == true)
                        changedInfo.showdateinformation = "0";
                    else
                        changedInfo.showdateinformation = "1";
                    isdifferent = true;
                }
                if (generalsetting.ShowMode != originalSetting.ShowMode)
                {
                    // The layout test order decides the code: normal "0", mode 2 "1", mode 3 "2",
                    // mode 4 "3", and any other layout "0".
                    if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(generalsetting.ShowMode))
                        changedInfo.showmode = "0";
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(generalsetting.ShowMode))
                        changedInfo.showmode = "1";
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(generalsetting.ShowMode))
                        changedInfo.showmode = "2";
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(generalsetting.ShowMode))
                        changedInfo.showmode = "3";
                    else //use normal when error
                        changedInfo.showmode = "0";
                    isdifferent = true;
                }

                // When nothing relevant changed, no device receives a settings block.
                if (isdifferent == false)
                    return;
                // The 10-byte block carries bytes 0, 2 to 6 and 9 from the settings; bytes 1, 7
                // and 8 come per device from m_deviceid_bytesSettings.
                byte[] settingsBlock = new byte[10];
                // Only the listed intervals have codes. Worked case: 30 gives byte 0 the value 2,
                // while an unlisted interval such as 45 gives 0, the same as 5.
                switch (generalsetting.ImageInterval)
                {
                    case 5:
                        settingsBlock[0] = Convert.ToByte(0);
                        break;
                    case 10:
                        settingsBlock[0] = Convert.ToByte(1);
                        break;
                    case 30:
                        settingsBlock[0] = Convert.ToByte(2);
                        break;
                    case 60:
                        settingsBlock[0] = Convert.ToByte(3);
                        break;
                    case 600:
                        settingsBlock[0] = Convert.ToByte(4);
                        break;
                    case 3600:
                        settingsBlock[0] = Convert.ToByte(5);
                        break;
                    case 86400:
                        settingsBlock[0] = Convert.ToByte(6);
                        break;
                    default:
                        settingsBlock[0] = Convert.ToByte(0);
                        break;
                }
                if (generalsetting.ChannelRepeat == true)
                    settingsBlock[2] = Convert.ToByte(0);
                else
                    settingsBlock[2] = Convert.ToByte(1);
                // ZoomStatus "0" and "1" map to 0 and 1; any other value, null included, maps to
                // 2. DateFormat follows the same rule, and TimeFormat "0" gives 0 and anything
                // else 1.
                if (generalsetting.ZoomStatus == "0")
                    settingsBlock[3] = Convert.ToByte(0);
                else if (generalsetting.ZoomStatus == "1")
                    settingsBlock[3] = Convert.ToByte(1);
                else
                    settingsBlock[3] = Convert.ToByte(2);
                if (generalsetting.ShowDateTime == true)
                    settingsBlock[4] = Convert.ToByte(0);
                else
                    settingsBlock[4] = Convert.ToByte(1);
                if (generalsetting.DateFormat == "0")
                    settingsBlock[5] = Convert.ToByte(0);
                else if (generalsetting.DateFormat == "1")
                    settingsBlock[5] = Convert.ToByte(1);
                else
                    settingsBlock[5] = Convert.ToByte(2);
                if (generalsetting.TimeFormat == "0")
                    settingsBlock[6] = Convert.ToByte(0);
                else
                    settingsBlock[6] = Convert.ToByte(1);
                if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(generalsetting.ShowMode))
                    settingsBlock[9] = Convert.ToByte(0);
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(generalsetting.ShowMode))
                    settingsBlock[9] = Convert.ToByte(1);
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(generalsetting.ShowMode))
                    settingsBlock[9] = Convert.ToByte(2);
                else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(generalsetting.ShowMode))
                    settingsBlock[9] = Convert.ToByte(3);
                else //use normal when error
                    settingsBlock[9] = Convert.ToByte(0);
                List<DeviceInfo> l = new List<DeviceInfo>();
                l.AddRange(DFTM.DeviceInfoList.ToArray());
                foreach (DeviceInfo dd in l)
                {
                    // Bytes 1, 7 and 8 are only overwritten when the device has stored bytes.
                    // Because settingsBlock is one array reused across the loop, a device without an
                    // entry keeps the values written for the previous device, or zeros for the
                    // first one.
                    if (m_deviceid_bytesSettings.ContainsKey(dd.Guid))
                        settingsBlock[1] = (m_deviceid_bytesSettings[dd.Guid] as byte[])[1];
                    if (m_deviceid_bytesSettings.ContainsKey(dd.Guid))
                        settingsBlock[7] = (m_deviceid_bytesSettings[dd.Guid] as byte[])[7];
                    if (m_deviceid_bytesSettings.ContainsKey(dd.Guid))
                        settingsBlock[8] = (m_deviceid_bytesSettings[dd.Guid] as byte[])[8];
                    DispatcherTimer timer = new DispatcherTimer();
                    // Each device gets its own thread. It is started with settingsBlock.Clone(),
                    // so it keeps the bytes as they are at this pass even though the loop keeps
                    // changing bytes 1, 7 and 8.
                    new Thread(new ParameterizedThreadStart(o =>
                        {
                            DFTM.SetGeneralSettings(dd.Guid, (byte[])o);
                        }))
                    {
                        IsBackground = true
                    }.Start(settingsBlock.Clone());
                }

            }
            else if (m.Msg == (int)SETTING_MSG.MSG_GET_DEVICE_SETTING_INFO_REQ)
            {

                // A GET Device command with a fresh command id is sent to the device whose id is
                // in WParam.
                string guid = Marshal.PtrToStringAuto(m.WParam);
                DFXMLModule.Instance2.IsCommand = true;
                DFXMLModule.Instance2.IsResponse = false;
                DFXMLModule.Instance2.IsSET = false;
                DFXMLModule.Instance2.Command_ID = Guid.NewGuid().ToString();
                DFXMLModule.Instance2.PropertyName = "Device";
                DFXMLModule.Instance2.SetDeviceSetting();
                DFXMLModule.Instance2.PropertyName = "";
                DFTM.ExecXML(guid, DFXMLModule.Instance2.DeviceString);
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_GET_DEVICE_ANGLE_INFO_REQ)
            {
                // Setting m_GetAngleInfo makes MSG_GET_MONACO_STATUS send DEVICE_ANGLE_RES for
                // transmitting devices even when the angle is unchanged.
                m_GetAngleInfo = true;
                string guid = Marshal.PtrToStringAuto(m.WParam);
                string ip = Marshal.PtrToStringAuto(m.LParam);
                SendMsgExToDFTM((int)SETTING_MSG.MSG_GET_DEVICE_ANGLE_INFO_REQ, null, (int)SENDER.UI, (int)RECEIVER.DFTM, guid, ip);
                DFXMLModule.Instance2.IsCommand = true;
                DFXMLModule.Instance2.IsResponse = false;
                DFXMLModule.Instance2.IsSET = false;
                DFXMLModule.Instance2.Command_ID = Guid.NewGuid().ToString();
                // The command id is recorded in m_GetAngleMSGID before the request is sent.
                m_GetAngleMSGID.Add(DFXMLModule.Instance2.Command_ID);
                DFXMLModule.Instance2.PropertyName = "Device";
                DFXMLModule.Instance2.SetDeviceSetting();
                DFXMLModule.Instance2.PropertyName = "";
                DFTM.ExecXML(guid, DFXMLModule.Instance2.DeviceString);
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_SET_CHANNEL_REQ)
            {

                string id = Marshal.PtrToStringAuto(m.WParam);
                string guid = System.Guid.NewGuid().ToString();
                DFXMLModule.Instance2.ChannelFileName = "";
                DFXMLModule.Instance2.Command_ID = guid;
                // The new command id is mapped to the device id. The connect, disconnect, unpair
                // and remove handlers clear this map per device.
                m_channelcmdid_deviceid.Add(guid, id);
                DFXMLModule.Instance2.IsCommand = true;
                DFXMLModule.Instance2.PropertyName = "Channels";
                DFXMLModule.Instance2.IsResponse = false;
                DFXMLModule.Instance2.IsSET = false;
                DFXMLModule.Instance2.SetChannelCollection();
                DFTM.ExecXML(id, DFXMLModule.Instance2.ChannelString);


            }
            else if (m.Msg == (int)DEVICE_MSG.DEVICE_INFO_SET)
            {

                string oldDeviceName = "";
                string oldPhotoLibLocation = "";
                DigitalFrame.StructureDefine.DeviceInfo di = (DigitalFrame.StructureDefine.DeviceInfo)ServerDataFromDFTM((int)DEVICE_MSG.DEVICE_INFO_SET);
                // This is DFTM's own list, not a copy, so the matching entry's name and library
                // location change in place before SetDeviceInfoFromServer is called.
                List<DeviceInfo> l = DFTM.DeviceInfoList;
                foreach (DeviceInfo dd in l)
                {
                    if (dd.Guid == di.DeviceID)
                    {
                        /*Keep the old device name and photolibLocation, so the checks below can tell whether
                         * either has changed; the new name is not checked against other devices*/
                        oldDeviceName = dd.DeviceName;
                        oldPhotoLibLocation = dd.PhotoLibLocation;
                        dd.DeviceName = di.DeviceName;
                        dd.PhotoLibLocation = di.CardInuse;
                        DFTM.SetDeviceInfoFromServer(dd);
                        break;
                    }
                }
                XMLDeviceInfo xmldi = new DigitalFrame.XMLModule.XMLDeviceInfo();
                xmldi.devicename = di.DeviceName;
                xmldi.devicedescription = di.DeviceDescription;
                xmldi.photoliblocation = di.CardInuse;
                DFXMLModule.Instance2.DeviceFileName = "";
                DFXMLModule.Instance2.DeviceInfo = xmldi;
                DFXMLModule.Instance2.PropertyName = "Device";
                DFXMLModule.Instance2.Command_ID = Guid.NewGuid().ToString();
                DFXMLModule.Instance2.IsCommand = true;
                DFXMLModule.Instance2.IsResponse = false;
                DFXMLModule.Instance2.IsSET = true;
                DFXMLModule.Instance2.SetDeviceSetting();
                // The name command is only sent when the name actually changed. If no device
                // matched, oldDeviceName stays "" and any non-empty name counts as changed.
                if (oldDeviceName != di.DeviceName)
                {
                    //Send device name setting command
                    DFTM.SetDeviceName(di.DeviceID, di.DeviceName);

                }
                // Changing the library location also posts PREPARE so the device gallery is
                // prepared again. With no matching device, oldPhotoLibLocation stays "" and any non-empty
                // location counts as changed.
                if (oldPhotoLibLocation != di.CardInuse)
                {
                    //Send ActiveCard command
                    DFTM.SetDeviceGalleryLocation(di.DeviceID, di.CardInuse);
                    //should resync the gallery if change photolibLocation

                    PostMessage(DFTM.ServerHandle, (int)THREAD_COMMAND.PREPARE, Marshal.StringToHGlobalAuto(di.DeviceID), Marshal.StringToHGlobalAuto(""));
                }
            }
            else if (m.Msg == (int)DEVICE_MSG.DEVICE_ADD_INTERFACE_INSTALLED)
            {
                // The notice is passed on to DFTM unchanged.
                SendMsgExToDFTM((int)DEVICE_MSG.DEVICE_ADD_INTERFACE_INSTALLED, null, (int)SENDER.UI, (int)RECEIVER.DFTM, null, null);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_GET_DEVICE_SPACE_REQ))
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                string usbip = Marshal.PtrToStringAuto(m.LParam);
                // The device id from WParam and the LParam string are passed to GetGallerySize.
                DFTM.GetGallerySize(deviceid, usbip);
            }
            else if (m.Msg == (int)SETTING_MSG.MSG_DELETE_SPACE_REQ)
            {
                string guid = Marshal.PtrToStringAuto(m.WParam);
                string cardloc = Marshal.PtrToStringAuto(m.LParam);
                DFTM.SetDeleteGallery(guid, cardloc);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_SET_MOVE_SPACE_REQ))
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                string cardloc = Marshal.PtrToStringAuto(m.LParam);
                // The move takes its name from ServerDataFromDFTM. Its device id and card location
                // come from WParam and LParam.
                String name = (string)ServerDataFromDFTM((int)(SETTING_MSG.MSG_SET_MOVE_SPACE_REQ));
                DFTM.SetMoveGallery(deviceid, cardloc, name);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_GET_DEVICE_SPACE_RES))
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam); //guid
                string Task = Marshal.PtrToStringAuto(m.LParam);
                // The result is wrapped as a one-entry table from the device id to the LParam text
                // and sent to RECEIVER.UI. The delete and move results below are handled the same
                // way.
                Hashtable h = new Hashtable();
                h.Add(deviceid, Task);
                SendMsgExToDFTM((int)(SETTING_MSG.MSG_GET_DEVICE_SPACE_RES), h, (int)SENDER.UI, (int)RECEIVER.UI, null, null);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_SET_DELETE_SPACE_RES))
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam); //guid
                string status = Marshal.PtrToStringAuto(m.LParam);
                Hashtable h = new Hashtable();
                h.Add(deviceid, status);
                SendMsgExToDFTM((int)(SETTING_MSG.MSG_SET_DELETE_SPACE_RES), h, (int)SENDER.UI, (int)RECEIVER.UI, null, null);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_SET_MOVE_SPACE_RES))
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam); //guid
                string status = Marshal.PtrToStringAuto(m.LParam);
                Hashtable h = new Hashtable();
                h.Add(deviceid, status);
                SendMsgExToDFTM((int)(SETTING_MSG.MSG_SET_MOVE_SPACE_RES), h, (int)SENDER.UI, (int)RECEIVER.UI, null, null);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_STOP_GET_DEVICE_SPACE_REQ))
            {

                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                // Each stop request passes only the WParam device id to the matching DFTM stop
                // call.
                DFTM.StopGetGallerySize(deviceid);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_SET_STOP_DELETE_SPACE_REQ))
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                DFTM.StopSetDeleteGallery(deviceid);
            }
            else if (m.Msg == SettingMsg.MSG_STOP_MOVE_CARD_GALLERY)
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                DFTM.StopSetMoveGallery(deviceid);
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_SET_UPDATE_REQ))
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam);
                XMLGeneralInfo temp = new XMLGeneralInfo();
                temp.syncsize = "0";
                DFXMLModule.Instance2.GeneralFileName = "";
                DFXMLModule.Instance2.IsCommand = true;
                DFXMLModule.Instance2.IsResponse = false;
                DFXMLModule.Instance2.IsSET = true;
                DFXMLModule.Instance2.PropertyName = "Sync";
                DFXMLModule.Instance2.Command_ID = System.Guid.NewGuid().ToString();
                DFXMLModule.Instance2.GeneralInfo = temp;
                DFXMLModule.Instance2.SetGeneralSetting();
                // movingGallery is set before the Sync command is sent. DEVICE_REMOVE,
                // WM_DEVICE_REMOVAL and MSG_EMPTY_DEVICE_TASK_REQ clear it.
                movingGallery = true;
                DFTM.ExecXML(deviceid, DFXMLModule.Instance2.GeneralString);
                DFXMLModule.Instance2.PropertyName = "";
            }
            else if (m.Msg == (int)(SETTING_MSG.MSG_EMPTY_DEVICE_TASK_REQ))
            {
                string deviceid = Marshal.PtrToStringAuto(m.WParam); //guid
                // movingGallery is cleared first. The background thread then sends MIGRATION_FAIL
                // while holding the device lock and reports MSG_EMPTY_DEVICE_TASK_RES with the
                // device id after releasing it.
                movingGallery = false;
                new Thread((ParameterizedThreadStart)(o =>
                  {
                      while (!DFTM.AcquireDeviceLock(deviceid, int.MaxValue))
                          ;
                      DFTM.SendSyncResult(deviceid, (int)SYNC_RESULT.MIGRATION_FAIL);
                      while (!DFTM.ReleaseDeviceLock(deviceid, int.MaxValue))
                          ;
                      SendMsgExToDFTM((int)(SETTING_MSG.MSG_EMPTY_DEVICE_TASK_RES), o, (int)SENDER.UI, (int)RECEIVER.UI, null, null);
                  }))
                { IsBackground = true }.Start(deviceid);
                // This SendMessage runs on the window thread right away, without waiting for the
                // background thread above.
                SendMessage(DFTM.ServerHandle, (int)SETTING_MSG.MSG_GET_DEVICE_SETTING_INFO_REQ, Marshal.StringToHGlobalAuto(deviceid), IntPtr.Zero);
            }
            else if (m.Msg == (int)DEVICE_MSG.SET_PICTURE_INTERVAL)
            {
                string input = Marshal.PtrToStringAuto(m.WParam);

                // A WParam of "0" hides the OSD on every device; any other value is taken as a
                // single device id.
                if (input == "0")
                {
                    List<DeviceInfo> l = new List<DeviceInfo>();
                    l.AddRange(DFTM.DeviceInfoList.ToArray());
                    foreach (DeviceInfo di in l)
                    {
                        DFTM.HideDeviceOSD(di.Guid);

                    }
                }
                else
                {
                    DFTM.HideDeviceOSD(input);
                }
            }
            else if (m.Msg == (int)EXTEND_MSG.RESEND_CARD_TASK)
            {
                // DeviceInfo entries are shared references, so setting IsTransmit changes DFTM's
                // own entry before it is pushed back. The status message that follows then finds
                // the cache showing not transmitting and sends DEVICE_CONNECT_REQ.
                List<DeviceInfo> l = new List<DeviceInfo>();
                l.AddRange(DFTM.DeviceInfoList.ToArray());
                foreach (DeviceInfo dd in l)
                {
                    if (!dd.IsTransmit)
                    {
                        dd.IsTransmit = true;
                        DFTM.SetDeviceInfoFromServer(dd);
                        SendMessage(DFTM.ServerHandle, (int)SETTING_MSG.MSG_GET_MONACO_STATUS, Marshal.StringToHGlobalAuto(dd.Guid), IntPtr.Zero);
                    }
                }
            }

            //用來顯示連線之後的OSD Icon
            //0 -> 不顯示
            //1 -> 顯示
            else if (m.Msg == (int)DEVICE_MSG.DEVICE_OSD_ICON)
            {
                // The WParam text must parse as an integer. A non-numeric value returns at once
                // and skips base.DefWndProc.
                string c_icon = Marshal.PtrToStringAuto(m.WParam);
                int i_osdicon = 0;

                //轉換成 Int 型態失敗, 返回等待下一道指令
                if (!Int32.TryParse(c_icon, out i_osdicon))
                {
                    return;
                }

                List<DeviceInfo> l = new List<DeviceInfo>();
                l.AddRange(DFTM.DeviceInfoList.ToArray());
                foreach (DigitalFrameTerminal.DeviceInfo di in l)
                {
                    // One background thread per device sends the icon value, so a slow device does
                    // not hold up the others or the window.
                    new Thread(() =>
                    {
                        DFTM.SetShowOSDIcon(di.Guid, i_osdicon);
                    })
                    { IsBackground = true }.Start();
                }
            }

            // Every message that did not return early reaches the base window procedure, including
            // the ones handled above.
            base.DefWndProc(ref m);
        }
    }
}
