/*
 * Wraps a Setting file store and presents it to the rest of the program as GeneralSetting,
 * ChannelInfo, SimplifyChannelInfo and PlaylistInfo objects, converting each field between the
 * store's text and integer form and the in-memory form. Reads fill in defaults for missing values
 * and write them back. Writes build General or Channel records, save the store and re-read it, so
 * the cached channels array and general record stay in step. Playlist and play-position methods
 * change the one shared generalsettings object in place and persist it through SetGeneralSetting,
 * so they work on stored playlists only after GetGeneralSetting or SetGeneralSetting has supplied
 * that object. Downloaded channels are also mirrored into channels.xml and albums.xml files under
 * the download path through the DFXMLModule singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SettingModule;
using DigitalFrame.StructureDefine;
using System.Web;
using System.Text.RegularExpressions;
using DigitalFrame.GeneralFunction;
using Microsoft.Win32;
using DigitalFrame.XMLModule;
using System.Globalization;

namespace DigitalFrame.SettingManager
{
    /// <summary>
    /// Holds one open settings file for its lifetime, and most methods refresh the cached channels
    /// array before returning. The int-returning methods return 33024 on every path that returns,
    /// so the value tells callers nothing about the outcome.
    /// </summary>
    public class DFSettingManager
    {
        /// <summary>
        /// Store loaded from the constructor's file; channel records are added, modified and
        /// deleted through it by record or by zero-based position, and saveSetting is called after
        /// each batch of changes.
        /// </summary>
        private Setting setting;
        /// <summary>
        /// General record read from the store; SetGeneralSetting copies values into it, saves, and
        /// then replaces it with a fresh getGeneral result, so a reference to the old record held
        /// elsewhere no longer tracks the store.
        /// </summary>
        private General general = new General();

        /// <summary>
        /// Cached copy of the store's channel array, refreshed after writes;
        /// GetAllSimplifyChannelInfo reads it without refreshing, so it reflects whatever the last
        /// refresh loaded.
        /// </summary>
        private Channel[] channels;

        /// <summary>
        /// The single GeneralSetting that playlist and play-position methods change in place and
        /// persist; it is replaced by the object passed to GetGeneralSetting or SetGeneralSetting,
        /// so until one of those runs it is a freshly constructed instance.
        /// </summary>
        private GeneralSetting generalsettings = new GeneralSetting();

        /// <summary>
        /// Scratch slot for the record last found by GetChannelInfo or GetSimplifyChannelInfo(ref,
        /// int); both copy from it straight after setting it.
        /// </summary>
        private Channel achannel;

        /// <summary>
        /// The file is opened once here, and the general record and channel array are cached for
        /// later reads.
        /// </summary>
        public DFSettingManager(string file)
        {
            setting = new Setting(file);
            general = setting.getGeneral();
            channels = setting.getAllChannel();
        }

        #region Implement ACTION

        #region [object] get General Setting

        /// <summary>
        /// Builds the in-memory general settings from the stored record, substituting a default for
        /// each missing value and writing those defaults back so the next load finds them. The
        /// caller's object is filled in place and also becomes the shared generalsettings, so later
        /// playlist calls change that same object.
        /// </summary>
        public int GetGeneralSetting(ref GeneralSetting generalsetting)
        {
            int rtnValue = 33024;
            // Set by any branch that falls back to a default; if it stays false the store is not
            // written by this call.
            bool bresetsetting = false;
            // AutoRotate is copied here and again below, where a null or empty value becomes "1";
            // the other four fields are taken as stored without any check.
            generalsetting.AutoRotate = general.AutoRotate;
            generalsetting.ChannelInterval = general.Interval;
            generalsetting.DisplayChannelInfo = general.Display;
            generalsetting.DisplayPhotoInfo = general.Info;
            generalsetting.Effect = general.Effect;

            if (general.AutoRotate == null || general.AutoRotate == String.Empty)
            { generalsetting.AutoRotate = "1"; bresetsetting = true; }
            else
            { generalsetting.AutoRotate = general.AutoRotate; }
            
            // An empty language falls back to the name of the current culture, such as "en-US",
            // and that name is then stored.
            if (general.Language == null || general.Language == String.Empty)
            {
                generalsetting.Language = CultureInfo.CurrentCulture.Name;
                bresetsetting = true;
            }
            else { generalsetting.Language = general.Language; }
            
                
            // A null ProvenceID leaves the caller's list as it was and does not trigger a write;
            // an empty string yields an empty list.
            if (general.ProvenceID != null)
            {
                // StringToListHash groups every three key=value pairs into one table, so the
                // stored string must hold whole groups of three pairs.
                generalsetting.ProvenceID = StringToListHash(general.ProvenceID);
                
            }

            // Stored flags are "1" or "0" text; int.Parse throws FormatException on non-integer
            // text, and any integer other than 1 reads as false. A missing value defaults to true.
            if (general.ChannelRepeat == null || general.ChannelRepeat == String.Empty)
            { generalsetting.ChannelRepeat = true; bresetsetting = true; }
            else
            { generalsetting.ChannelRepeat = (bool)ConvertBoolean(false, int.Parse(general.ChannelRepeat)); }
            
            // An interval of 0 counts as missing and becomes 5; negative values are kept as
            // stored.
            if (general.PlaySecond != 0)
            { generalsetting.ImageInterval = general.PlaySecond; }
            else
            { generalsetting.ImageInterval = 5; bresetsetting = true; }
            

            // The default save path is a fixed folder name appended to the user's desktop
            // directory, ending in a backslash so file names can be appended directly.
            if (general.SavePath == null || general.SavePath == "")
            {
                String savepath=Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                savepath += "\\DORMETRO 2nd Window C#\\";
                generalsetting.SavePath = savepath;
                bresetsetting = true;
            }
            else
            { generalsetting.SavePath = general.SavePath; }

            // A zero or negative width or height replaces both with 600 by 360, even when only one
            // of them was out of range.
            if (general.Height <= 0 || general.Width <= 0)
            { generalsetting.Size = new System.Windows.Size(600, 360); bresetsetting = true; }
            else
            { generalsetting.Size = new System.Windows.Size(general.Width, general.Height); }

            // Null and empty playlist arrays get the same treatment: one default playlist with Id
            // "0", marked in use and holding no channels, which is the playlist SetChannelInfo
            // later adds new channels to.
            if (general.PlaylistCollection == null)
            {
                PlaylistInfo plinfo = new PlaylistInfo();
                plinfo.Id = "0";
                plinfo.Inuse = true;
                plinfo.Name = "";
                plinfo.CurrrentChannelIsDownload = false;
                generalsetting.PlaylistCollection.Add(plinfo);
                bresetsetting = true;
            }
            else if (general.PlaylistCollection.Length == 0)
            {
                PlaylistInfo plinfo = new PlaylistInfo();
                plinfo.Id = "0";
                plinfo.Inuse = true;
                plinfo.Name = "";
                plinfo.CurrrentChannelIsDownload = false;
                generalsetting.PlaylistCollection.Add(plinfo);
                bresetsetting = true;
            }
            else
            {
                // Clearing first keeps a reused GeneralSetting object from collecting the same
                // playlists twice across calls.
                generalsetting.PlaylistCollection.Clear();
                foreach (Playlist plst in general.PlaylistCollection)
                {
                    PlaylistInfo plinfo = new PlaylistInfo();
                    plinfo.Name = plst.Name;
                    plinfo.Id = plst.Id;
                    // Inuse and CurrrentChannelIsDownload are stored as integers, with 1 meaning
                    // true.
                    plinfo.Inuse = (bool)ConvertBoolean(false, plst.Inuse);
                    plinfo.Current_Channel_Id = plst.Current_Channel_Id;
                    plinfo.CurrrentChannelIsDownload = (bool)ConvertBoolean(false, plst.CurrrentChannelIsDownload);
                    // The stored ids are copied one by one into the PlaylistInfo's own list, so
                    // later changes to that list do not alter the stored array.
                    foreach(string s in plst.Channel_Ids)
                    {
                        plinfo.Channel_Ids.Add(s);
                    }

                    generalsetting.PlaylistCollection.Add(plinfo);
                }
            }

            //add Download Path
            if (general.DownloadPath == null || general.DownloadPath == "")
            {
                // The default download path is a fixed folder name under the user's documents
                // folder, again ending in a backslash because download code appends channel GUIDs
                // to it directly.
                String savepath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                savepath += "\\DORMETRO_EyeStage\\";
                generalsetting.DownloadPath = savepath;
                bresetsetting = true;
            }
            else
            { generalsetting.DownloadPath = general.DownloadPath; }


            //add MonacoID
            string renguid = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\My Application", "MonacoID", "null");
            // MonacoID lives in the registry under HKEY_LOCAL_MACHINE, not in the settings file.
            // Registry.GetValue returns null when the key is missing and the supplied default
            // "null" when only the value is missing, so in both cases, and for an empty value, a
            // new GUID is generated and written there.
            if (renguid == null || renguid == String.Empty || renguid == "null")
            {
                renguid = Guid.NewGuid().ToString();
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\Software\My Application", "MonacoID", renguid);
            }
            // SetGeneralSetting never copies this id into the general record; it is read from or
            // created in the registry on each call.
            generalsetting.MonacoID = renguid;

            //add showdatetime
            if (general.ShowDateTime == null || general.ShowDateTime == "")
            { generalsetting.ShowDateTime = true; bresetsetting = true; }
            else
            { generalsetting.ShowDateTime = (bool)ConvertBoolean(false, int.Parse(general.ShowDateTime)); }

            //add zoom status
            if (general.ZoomStatus == null || general.ZoomStatus == "")
            {
                // Zoom status "0" means fill-in, "1" smart resize and "2" neither; an empty value
                // defaults to "0". Any other stored text is kept but leaves ZoomFillin and
                // SmartResize at whatever the caller's object already held.
                generalsetting.ZoomStatus = "0";
                generalsetting.ZoomFillin = true;
                generalsetting.SmartResize = false;
                bresetsetting = true;
            }
            else
            {
                generalsetting.ZoomStatus = general.ZoomStatus;
                if (generalsetting.ZoomStatus == "2")
                {
                    generalsetting.ZoomFillin = false;
                    generalsetting.SmartResize = false;
                }
                else if (generalsetting.ZoomStatus == "1")
                {
                    generalsetting.ZoomFillin = false;
                    generalsetting.SmartResize = true;
                }
                else if (generalsetting.ZoomStatus == "0")
                {
                    generalsetting.ZoomFillin = true;
                    generalsetting.SmartResize = false;
                }
            }

            //add player always on top
            if (general.PlayerAlwaysOnTop == null || general.PlayerAlwaysOnTop == "")
            { generalsetting.PlayerAlwaysOnTop = false; bresetsetting = true; }
            else
            { generalsetting.PlayerAlwaysOnTop = (bool)ConvertBoolean(false, int.Parse(general.PlayerAlwaysOnTop)); }

            //add ShowMode
            if(general.ShowMode ==0)
            { 
                // A ShowMode of 0 counts as missing and is replaced by 65536.
                generalsetting.ShowMode = 65536; bresetsetting=true; 
            }
            else
            { generalsetting.ShowMode = general.ShowMode; }

            //add DateFormat
            if (general.DateFormat == null||general.DateFormat==string.Empty)
            {
                // Empty date and time formats default to "1" and "0" respectively and are stored
                // back.
                generalsetting.DateFormat = "1"; bresetsetting = true;
            }
            else
            { generalsetting.DateFormat = general.DateFormat; }

            if (general.TimeFormat == null|| general.TimeFormat==string.Empty)
            {
                generalsetting.TimeFormat = "0"; bresetsetting = true;
            }
            else
            { generalsetting.TimeFormat = general.TimeFormat; }
            

            // The write-back runs after all defaults have been applied, so one save covers every
            // filled-in field; SetGeneralSetting also reloads the general record.
            if (bresetsetting)
            {
                SetGeneralSetting(generalsetting);
            }

            // SetGeneralSetting has already stored this same reference when it ran, so from here
            // on generalsettings and the caller's object are one instance either way.
            this.generalsettings = generalsetting;

            return rtnValue;
        }
        #endregion

        #region [object]Modify General Setting

        /// <summary>
        /// Copies the in-memory settings into the stored general record, saves the store and
        /// reloads the record. Null text fields leave the stored value unchanged, while booleans,
        /// size, Effect, ShowMode, the intervals shown below and the playlist list are overwritten.
        /// Nearly every playlist method ends with a call here to persist its change.
        /// </summary>
        public int SetGeneralSetting(GeneralSetting generalsetting)
        {
            int rtnValue = 33024;

            // A null argument returns early without touching generalsettings or the store.
            if (generalsetting == null)
                return rtnValue;

            // Keeps the exact object passed in, so later playlist changes made through
            // generalsettings also change the caller's instance.
            this.generalsettings = generalsetting;

            // Size is stored as integers, so fractional sizes are truncated; a width of 600.7 is
            // stored as 600.
            general.Width = (int)generalsetting.Size.Width;
            general.Height = (int)generalsetting.Size.Height;

            // An interval of 0 leaves the stored PlaySecond as it was; GetGeneralSetting would
            // turn a stored 0 into 5 anyway.
            if (generalsetting.ImageInterval != 0)
            {
                general.PlaySecond = generalsetting.ImageInterval;
            }


            general.Interval = generalsetting.ChannelInterval;
            general.Display = generalsetting.DisplayChannelInfo;
            general.Info = generalsetting.DisplayPhotoInfo;

            if (generalsetting.AutoRotate != null)
                general.AutoRotate = generalsetting.AutoRotate;

            if (generalsetting.SavePath != null)
                general.SavePath = generalsetting.SavePath;

            if (generalsetting.Language != null)
                general.Language = generalsetting.Language;

            if (generalsetting.ZoomStatus != null)
                general.ZoomStatus = generalsetting.ZoomStatus;

            if (generalsetting.DownloadPath != null)
                general.DownloadPath = generalsetting.DownloadPath;



            general.Effect = generalsetting.Effect;
            general.ShowMode = generalsetting.ShowMode;

            // Unlike the other text fields, an empty date or time format is ignored here too, so
            // an empty string cannot overwrite a stored format.
            if (generalsetting.DateFormat != null && generalsetting.DateFormat != string.Empty)
                general.DateFormat = generalsetting.DateFormat;

            if (generalsetting.TimeFormat != null && generalsetting.TimeFormat != string.Empty)
                general.TimeFormat = generalsetting.TimeFormat;

            // The tables are written back to back; StringToListHash later splits them into groups
            // of three pairs, so each table needs exactly three entries to come back unchanged.
            if (generalsetting.ProvenceID != null)
                general.ProvenceID=ListHashToString(generalsetting.ProvenceID);

            // Booleans go to the store as "1" or "0" text, the form GetGeneralSetting parses back
            // with int.Parse.
            general.ChannelRepeat = ((int)ConvertBoolean(true, generalsetting.ChannelRepeat)).ToString();
            general.ShowDateTime = ((int)ConvertBoolean(true, generalsetting.ShowDateTime)).ToString();
            general.PlayerAlwaysOnTop = ((int)ConvertBoolean(true, generalsetting.PlayerAlwaysOnTop)).ToString();
            
            

            // Stored playlists are deleted and rebuilt from the in-memory collection on every
            // call, so the store mirrors PlaylistCollection exactly, order included.
            if (general.PlaylistCollection != null)
            {
                general.deleteAllPlaylist();
            }

            foreach (PlaylistInfo plinfo in generalsetting.PlaylistCollection)
            {
                Playlist pl = new Playlist();
                // Channel_Ids becomes a new array taken from the list at this moment.
                pl.Id = plinfo.Id.ToString();
                pl.Name = plinfo.Name;
                pl.Channel_Ids = plinfo.Channel_Ids.ToArray();
                pl.Current_Channel_Id = plinfo.Current_Channel_Id;
                pl.Inuse = (int)ConvertBoolean(true, plinfo.Inuse);
                pl.CurrrentChannelIsDownload = (int)ConvertBoolean(true, plinfo.CurrrentChannelIsDownload);
                general.addPlaylist(pl);

            }
                
           
            

            // The save comes before the reload so that getGeneral returns the record just written.
            setting.saveSetting();

            general = setting.getGeneral();

            return rtnValue;
        }
        #endregion

        #region [object]Add Channel Info(not sync)

        /// <summary>
        /// Adds one channel record built from a clone of the argument, so the caller's object is
        /// not changed here. Passwords, download album passwords and customized data are stored as
        /// Base64 of their UTF-8 bytes, which GetChannelInfo reverses. The channel's GUID is then
        /// added to the default playlist "0".
        /// </summary>
        public int SetChannelInfo(ChannelInfo org_channel)
        {
            int rtnValue = 33024;

            ChannelInfo channel = org_channel.Clone();

            //1. put channel to channels.xml
            Channel ch = new Channel();
            ch.ImagePath = channel.ImagePath;
            ch.Keyword = channel.Keyword;
            // Hashtables and lists are flattened with HashToString and ListToString into
            // url-encoded key=value& text.
            ch.Checked = HashToString(channel.Choosed);
            ch.Description = channel.Description;
            ch.Id = channel.Id;
            ch.InUse = (int)ConvertBoolean(true, channel.Status);
            ch.PlayAll = (int)ConvertBoolean(true, channel.PlayAll);
            ch.Name = channel.Name;
            ch.PlayStyle = channel.PlayStyle.ToString();
            ch.AlbumClass = channel.AlbumClass.ToString();
            ch.Resource = (channel.Resource).ToString();
            ch.Source = channel.Source;
            ch.WebMode = channel.AlbumMode.ToString();
            ch.Account = channel.Account;
            // A null password leaves the new record's Password unset rather than storing the
            // encoding of an empty string.
            if(channel.Password!=null)
                ch.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.Password));
            ch.Download_AlbumAccount = ListToString(channel.Download_AlbumAccount);
            ch.Download_AlbumId = ListToString(channel.Download_AlbumId);
            // The download passwords are flattened to text first and then Base64-encoded as a
            // whole; an empty list becomes the encoding of an empty string.
            ch.Download_AlbumPWD = Convert.ToBase64String(Encoding.UTF8.GetBytes(ListToString(channel.Download_AlbumPwd)));
            ch.CustomizedData = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.HashToString(channel.CustomizedData)));
            ch.PluginGUID = channel.PluginGUID;
            ch.AlbumUnChecked = ListToString(channel.AlbumUnChecked);
            ch.Downloaded = (int)ConvertBoolean(true, channel.Downloaded);
            ch.CHGUID = channel.CHGUID;
            ch.ChannelURL = channel.ChannelURL;
            ch.DownloadLimit = channel.DownloadLimit;
            ch.IsDelete = (int)ConvertBoolean(true, channel.IsDelete);
            ch.ModeNumber = channel.ModeNumber;
            ch.CurrentAlbum = channel.CurrentAlbum;

            // Groups the parallel AlbumAccount, AlbumId and AlbumPwd lists into one Album per
            // distinct account. The first time an account is seen, every index carrying that
            // account contributes its id and Base64 password in list order; later occurrences find
            // the album already present and are skipped. For accounts [a, b, a] with ids [1, 2,
            // 3], album a gets ids 1 and 3 and album b gets id 2. AlbumId and AlbumPwd need at
            // least as many entries as AlbumAccount.
            foreach (string acc in channel.AlbumAccount)
            {
                bool bexist = false;
                if (ch.AlbumCollection != null)
                {
                    foreach (Album ab in ch.AlbumCollection)
                    {
                        if (ab.Account == acc)
                        {
                            bexist = true;
                            break;
                        }
                    }
                }

                if (!bexist)
                {


                    Album b = new Album();
                    b.Account = acc;
                    for (int k = 0; k < channel.AlbumAccount.Count; k++)
                    {
                        if (channel.AlbumAccount[k] == acc)
                        {

                            b.addId(channel.AlbumId[k]);
                            // A null album password is stored as the encoding of an empty string
                            // so Ids and Share keep the same length, which GetChannelInfo relies
                            // on when it pairs them by index.
                            if (channel.AlbumPwd[k] != null)
                                b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.AlbumPwd[k])));
                            else
                                b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes("")));

                        }

                    }

                    ch.addAlbum(b);
                }
            }


            // No save follows this add for online channels; their record reaches the file through
            // the SetGeneralSetting call inside AddChannelIdtoPlaylist, which runs only when the
            // GUID is new to playlist "0".
            setting.addChannel(ch);

            // Playlist "0" is the default playlist created by GetGeneralSetting;
            // AddChannelIdtoPlaylist does nothing for a GUID already listed there.
            this.AddChannelIdtoPlaylist(channel.CHGUID, "0");


            if (channel.Downloaded)
                setting.saveSetting();

            // Refreshes the cached array so that it includes the new record.
            channels = setting.getAllChannel();
            return rtnValue;
        }


        /// <summary>
        /// Batch form of SetChannelInfo: every channel is cloned and added with the same field
        /// mapping, then all GUIDs go to playlist "0" in one pass. There is no direct saveSetting
        /// here; the write comes from the SetGeneralSetting call inside AddChannelIdtoPlaylist,
        /// which runs whenever playlist "0" exists.
        /// </summary>
        public int SetChannelInfo(List<ChannelInfo> org_channels)
        {
            int rtnValue = 33024;

            foreach (ChannelInfo org_ch in org_channels)
            {
                ChannelInfo channel = org_ch.Clone();

                //1. put channel to channels.xml
                Channel ch = new Channel();
                ch.ImagePath = channel.ImagePath;
                ch.Keyword = channel.Keyword;
                ch.Checked = HashToString(channel.Choosed);
                ch.Description = channel.Description;
                ch.Id = channel.Id;
                ch.InUse = (int)ConvertBoolean(true, channel.Status);
                ch.PlayAll = (int)ConvertBoolean(true, channel.PlayAll);
                ch.Name = channel.Name;
                ch.PlayStyle = channel.PlayStyle.ToString();
                ch.AlbumClass = channel.AlbumClass.ToString();
                ch.Resource = (channel.Resource).ToString();
                ch.Source = channel.Source;
                ch.WebMode = channel.AlbumMode.ToString();
                ch.Account = channel.Account;
                if(channel.Password!=null)
                    ch.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.Password));
                ch.Download_AlbumAccount = ListToString(channel.Download_AlbumAccount);
                ch.Download_AlbumId = ListToString(channel.Download_AlbumId);
                ch.Download_AlbumPWD = Convert.ToBase64String(Encoding.UTF8.GetBytes(ListToString(channel.Download_AlbumPwd)));
                ch.CustomizedData = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.HashToString(channel.CustomizedData)));
                ch.PluginGUID = channel.PluginGUID;
                ch.AlbumUnChecked = ListToString(channel.AlbumUnChecked);
                ch.Downloaded = (int)ConvertBoolean(true, channel.Downloaded);
                ch.CHGUID = channel.CHGUID;
                ch.ChannelURL = channel.ChannelURL;
                ch.DownloadLimit = channel.DownloadLimit;
                ch.IsDelete = (int)ConvertBoolean(true, channel.IsDelete);
                ch.ModeNumber = channel.ModeNumber;
                ch.CurrentAlbum = channel.CurrentAlbum;

                foreach (string acc in channel.AlbumAccount)
                {
                    bool bexist = false;
                    if (ch.AlbumCollection != null)
                    {
                        foreach (Album ab in ch.AlbumCollection)
                        {
                            if (ab.Account == acc)
                            {
                                bexist = true;
                                break;
                            }
                        }
                    }

                    if (!bexist)
                    {


                        Album b = new Album();
                        b.Account = acc;
                        for (int k = 0; k < channel.AlbumAccount.Count; k++)
                        {
                            if (channel.AlbumAccount[k] == acc)
                            {

                                b.addId(channel.AlbumId[k]);
                                if (channel.AlbumPwd[k] != null)
                                    b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.AlbumPwd[k])));
                                else
                                    b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes("")));

                            }

                        }

                        ch.addAlbum(b);
                    }
                }


                setting.addChannel(ch);
            }

            // GUIDs are gathered after all records have been added so AddChannelIdtoPlaylist sees
            // the full channel list when it reorders the playlist.
            List<string> chids = new List<string>();
            foreach (ChannelInfo org_ch in org_channels)
            {
                chids.Add(org_ch.CHGUID);
            }
            AddChannelIdtoPlaylist(chids, "0");


            channels = setting.getAllChannel();
            return rtnValue;
        }

        #endregion

        #region [object]Modify Channel Info (not sync)

        /// <summary>
        /// Replaces an existing record with one rebuilt from a clone of the argument, saves,
        /// refreshes the cache, and for downloaded channels also updates the name and choosed text
        /// in the download folder's channels.xml. Which stored record is replaced is left to
        /// setting.modifyChannel.
        /// </summary>
        public int ModifyChannelInfo(ChannelInfo org_channel)
        {
            int rtnValue = 33024;

            ChannelInfo channel = org_channel.Clone();

            //1. put channel to channels.xml
            Channel ch = new Channel();
            ch.ImagePath = channel.ImagePath;
            ch.Keyword = channel.Keyword;
            ch.Checked = HashToString(channel.Choosed);
            ch.Description = channel.Description;
            ch.Id = channel.Id;//for renew
            ch.InUse = (int)ConvertBoolean(true, channel.Status);
            ch.PlayAll = (int)ConvertBoolean(true, channel.PlayAll);
            ch.Name = channel.Name;
            ch.PlayStyle = channel.PlayStyle.ToString();
            ch.AlbumClass = channel.AlbumClass.ToString();
            ch.Resource = (channel.Resource).ToString();
            ch.Source = channel.Source;
            ch.WebMode = channel.AlbumMode.ToString();
            ch.Account = channel.Account;
            if(channel.Password!=null)
                ch.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.Password));
            ch.Download_AlbumAccount = ListToString(channel.Download_AlbumAccount);
            ch.Download_AlbumId = ListToString(channel.Download_AlbumId);
            ch.Download_AlbumPWD = Convert.ToBase64String(Encoding.UTF8.GetBytes(ListToString(channel.Download_AlbumPwd)));
            ch.CustomizedData = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.HashToString(channel.CustomizedData)));
            ch.PluginGUID = channel.PluginGUID;
            ch.AlbumUnChecked = ListToString(channel.AlbumUnChecked);
            ch.Downloaded = (int)ConvertBoolean(true, channel.Downloaded);
            ch.CHGUID = channel.CHGUID;
            ch.ChannelURL = channel.ChannelURL;
            ch.DownloadLimit = channel.DownloadLimit;
            ch.IsDelete = (int)ConvertBoolean(true, channel.IsDelete);
            ch.ModeNumber = channel.ModeNumber;
            ch.CurrentAlbum = channel.CurrentAlbum;
            

            foreach (string acc in channel.AlbumAccount)
            {
                bool bexist = false;
                if (ch.AlbumCollection != null)
                {
                    foreach (Album ab in ch.AlbumCollection)
                    {
                        if (ab.Account == acc)
                        {
                            bexist = true;
                            break;
                        }
                    }
                }

                if (!bexist)
                {


                    Album b = new Album();
                    b.Account = acc;
                    for (int k = 0; k < channel.AlbumAccount.Count; k++)
                    {
                        if (channel.AlbumAccount[k] == acc)
                        {

                            b.addId(channel.AlbumId[k]);
                            if (channel.AlbumPwd[k] != null)
                                b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.AlbumPwd[k])));
                            else
                                b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes("")));

                        }

                    }

                    ch.addAlbum(b);
                }
            }

            setting.modifyChannel(ch);


            
            // Saving before ModifyXMLChannelInfo means the main store is written even when the XML
            // update finds nothing to change.
            setting.saveSetting();

            channels = setting.getAllChannel();

            // ModifyXMLChannelInfo reads channels.xml from generalsettings.DownloadPath, so that
            // path must already have been loaded.
            if (channel.Downloaded)
                ModifyXMLChannelInfo(channel);

            return rtnValue;
        }


        /// <summary>
        /// Batch form of ModifyChannelInfo: each record is modified and, if downloaded, mirrored to
        /// channels.xml inside the loop, while the store is saved only once after all of them.
        /// </summary>
        public int ModifyChannelInfo(List<ChannelInfo> org_channels)
        {
            int rtnValue = 33024;

            foreach (ChannelInfo org_ch in org_channels)
            {
                ChannelInfo channel = org_ch.Clone();
                //1. put channel to channels.xml
                Channel ch = new Channel();
                ch.ImagePath = channel.ImagePath;
                ch.Keyword = channel.Keyword;
                ch.Checked = HashToString(channel.Choosed);
                ch.Description = channel.Description;
                ch.Id = channel.Id;//for renew
                ch.InUse = (int)ConvertBoolean(true, channel.Status);
                ch.PlayAll = (int)ConvertBoolean(true, channel.PlayAll);
                ch.Name = channel.Name;
                ch.PlayStyle = channel.PlayStyle.ToString();
                ch.AlbumClass = channel.AlbumClass.ToString();
                ch.Resource = (channel.Resource).ToString();
                ch.Source = channel.Source;
                ch.WebMode = channel.AlbumMode.ToString();
                ch.Account = channel.Account;
                if(channel.Password!=null)
                    ch.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.Password));
                ch.Download_AlbumAccount = ListToString(channel.Download_AlbumAccount);
                ch.Download_AlbumId = ListToString(channel.Download_AlbumId);
                ch.Download_AlbumPWD = Convert.ToBase64String(Encoding.UTF8.GetBytes(ListToString(channel.Download_AlbumPwd)));
                ch.CustomizedData = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.HashToString(channel.CustomizedData)));
                ch.PluginGUID = channel.PluginGUID;
                ch.AlbumUnChecked = ListToString(channel.AlbumUnChecked);
                ch.Downloaded = (int)ConvertBoolean(true, channel.Downloaded);
                ch.CHGUID = channel.CHGUID;
                ch.ChannelURL = channel.ChannelURL;
                ch.DownloadLimit = channel.DownloadLimit;
                ch.IsDelete = (int)ConvertBoolean(true, channel.IsDelete);
                ch.ModeNumber = channel.ModeNumber;
                ch.CurrentAlbum = channel.CurrentAlbum;
                

                foreach (string acc in channel.AlbumAccount)
                {
                    bool bexist = false;
                    if (ch.AlbumCollection != null)
                    {
                        foreach (Album ab in ch.AlbumCollection)
                        {
                            if (ab.Account == acc)
                            {
                                bexist = true;
                                break;
                            }
                        }
                    }

                    if (!bexist)
                    {


                        Album b = new Album();
                        b.Account = acc;
                        for (int k = 0; k < channel.AlbumAccount.Count; k++)
                        {
                            if (channel.AlbumAccount[k] == acc)
                            {

                                b.addId(channel.AlbumId[k]);
                                if (channel.AlbumPwd[k] != null)
                                    b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.AlbumPwd[k])));
                                else
                                    b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes("")));

                            }

                        }

                        ch.addAlbum(b);
                    }
                }

                setting.modifyChannel(ch);

                if (channel.Downloaded)
                    ModifyXMLChannelInfo(channel);
            }





            setting.saveSetting();

            channels = setting.getAllChannel();

            

            return rtnValue;
        }

        /// <summary>
        /// Writes the argument directly over the record at the given zero-based position, without
        /// cloning it; the delete and move methods use it to renumber channels. It saves on every
        /// call, so a renumbering loop saves once per channel.
        /// </summary>
        public int ModifyChannelInfo(int index, ChannelInfo channel)
        {
            int rtnValue = 33024;

            //1. put channel to channels.xml
            Channel ch = new Channel();
            ch.ImagePath = channel.ImagePath;
            ch.Keyword = channel.Keyword;
            ch.Checked = HashToString(channel.Choosed);
            ch.Description = channel.Description;
            ch.Id = channel.Id;//for renew
            ch.InUse = (int)ConvertBoolean(true, channel.Status);
            ch.PlayAll = (int)ConvertBoolean(true, channel.PlayAll);
            ch.Name = channel.Name;
            ch.PlayStyle = channel.PlayStyle.ToString();
            ch.AlbumClass = channel.AlbumClass.ToString();
            ch.Resource = (channel.Resource).ToString();
            ch.Source = channel.Source;
            ch.WebMode = channel.AlbumMode.ToString();
            ch.Account = channel.Account;
            if(channel.Password!=null)
                ch.Password = Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.Password));
            ch.Download_AlbumAccount = ListToString(channel.Download_AlbumAccount);
            ch.Download_AlbumId = ListToString(channel.Download_AlbumId);
            ch.Download_AlbumPWD = Convert.ToBase64String(Encoding.UTF8.GetBytes(ListToString(channel.Download_AlbumPwd)));
            ch.CustomizedData = Convert.ToBase64String(Encoding.UTF8.GetBytes(this.HashToString(channel.CustomizedData)));
            ch.AlbumUnChecked = ListToString(channel.AlbumUnChecked);
            ch.CHGUID = channel.CHGUID;
            ch.PluginGUID = channel.PluginGUID;
            ch.Downloaded = (int)ConvertBoolean(true, channel.Downloaded);
            ch.ChannelURL = channel.ChannelURL;
            ch.DownloadLimit = channel.DownloadLimit;
            ch.IsDelete = (int)ConvertBoolean(true, channel.IsDelete);
            ch.ModeNumber = channel.ModeNumber;
            ch.CurrentAlbum = channel.CurrentAlbum;


            foreach (string acc in channel.AlbumAccount)
            {
                bool bexist = false;
                if (ch.AlbumCollection != null)
                {
                    foreach (Album ab in ch.AlbumCollection)
                    {
                        if (ab.Account == acc)
                        {
                            bexist = true;
                            break;
                        }
                    }
                }

                if (!bexist)
                {


                    Album b = new Album();
                    b.Account = acc;
                    for (int k = 0; k < channel.AlbumAccount.Count; k++)
                    {
                        if (channel.AlbumAccount[k] == acc)
                        {

                            b.addId(channel.AlbumId[k]);
                            if (channel.AlbumPwd[k] != null)
                                b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes(channel.AlbumPwd[k])));
                            else
                                b.addShare(Convert.ToBase64String(Encoding.UTF8.GetBytes("")));
                            
                        }

                    }

                    ch.addAlbum(b);
                }
            }

            // The position alone decides which record is replaced, whatever Id the channel
            // carries.
            setting.modifyChannel(index, ch);

            setting.saveSetting();

            channels = setting.getAllChannel();

            return rtnValue;
        }

        #endregion

        #region [object]Delete Channel Info(not sync)

        /// <summary>
        /// Deletes channels given by their 1-based Id, which here also serves as their position,
        /// then renumbers the remaining channels to 1..n and removes the deleted GUIDs from every
        /// playlist. A GUID leaves the playlists only if no other record shares it, so deleting the
        /// online copy of a channel that also has a downloaded copy keeps it listed.
        /// </summary>
        public int DeleteChannelInfo(List<int> channelid)
        {
            int rtnValue = 33024;
            ChannelInfoCollection allch = new ChannelInfoCollection();
            this.GetAllChannelInfo(ref allch);


            
            List<string> delplid = new List<string>();
            

            // Counts the records sharing each doomed channel's GUID; a count of 1 means this
            // channel is the only record of that GUID.
            foreach (ChannelInfo ch in allch)
            {
                foreach (int cid in channelid)
                {
                    if (ch.Id == cid)
                    {
                        int countch = 0;
                        foreach (ChannelInfo aa in allch)
                        {
                            if (aa.CHGUID == ch.CHGUID)
                                countch++;
                        }
                        if (countch == 1)
                        {
                            delplid.Add(ch.CHGUID);
                        }
                    }
                }
            }
            
            
                // Deletion runs from the end of the list so removing one position does not shift
                // positions still waiting to be removed, which holds when channelid is in
                // ascending order. The store and allch are trimmed together to keep their indexes
                // aligned.
                for (int i = channelid.Count - 1; i >= 0; i--)
                {

                    setting.deleteChannel(channelid[i] - 1);

                    allch.RemoveAt(channelid[i] - 1);
                }
                // Each survivor's Id is reset to its new position plus one and written back by
                // position, closing the gaps; for Ids 1 to 4 with 2 deleted, channels 3 and 4
                // become 2 and 3.
                foreach (ChannelInfo ch in allch)
                {
                    ch.Id = allch.SearchIndexbyChannelID(ch.Id) + 1;
                    ModifyChannelInfo(ch.Id - 1, ch);
                }

                setting.saveSetting();

                //从播放列表里面删除该channel
                foreach(string guid in delplid)
                    foreach (PlaylistInfo pl in generalsettings.PlaylistCollection)
                    {
                        // Every playlist is checked, not only the one in use;
                        // RemoveChannelIdtoPlaylist saves each time it changes a playlist.
                        this.RemoveChannelIdtoPlaylist(guid, pl.Id);
                    }

                channels = setting.getAllChannel();
            
            return rtnValue;
        }


        /// <summary>
        /// Deletes channels identified by GUID and downloaded flag rather than by position, so no
        /// renumbering follows and the remaining channels keep their Ids.
        /// </summary>
        public int DeleteChannelInfo(List<SimplifyChannelInfo> delch)
        {
            int rtnValue = 33024;
            ChannelInfoCollection allch = new ChannelInfoCollection();
            this.GetAllChannelInfo(ref allch);

            List<string> delplid = new List<string>();

            foreach (SimplifyChannelInfo sch in delch)
            {
                int countch = 0;
                foreach (ChannelInfo ch in allch)
                {
                    if (sch.CHGUID == ch.CHGUID)
                    {
                        countch++;
                        // Counting stops at two because only the "exactly one record" case
                        // matters: those GUIDs are removed from playlists afterwards.
                        if (countch ==2)
                            break;
                    }
                }
                if (countch == 1)
                {
                    delplid.Add(sch.CHGUID);
                }

                
            }



            foreach (SimplifyChannelInfo sch in delch)
            {
                
                // The array is re-read for each entry because the previous deletion shifted
                // positions; the index found is used on both the store and allch, which were read
                // in the same order.
                Channel[] plch = setting.getAllChannel();

                for (int i = 0; i < plch.Length; i++)
                {
                    // A record matches only when GUID and downloaded flag both agree, so the
                    // online and downloaded copies of one channel are deleted separately.
                    if (sch.CHGUID == plch[i].CHGUID && (int)ConvertBoolean(true, sch.Downloaded) == plch[i].Downloaded)
                    {
                        setting.deleteChannel(i);
                        allch.RemoveAt(i);
                        break;
                    }

                }
            }


            setting.saveSetting();

            //從播放列表刪除該channel
            foreach (string guid in delplid)
                foreach (PlaylistInfo pl in generalsettings.PlaylistCollection)
                {
                    this.RemoveChannelIdtoPlaylist(guid, pl.Id);
                }

            channels = setting.getAllChannel();

            return rtnValue;
        }

        #endregion

        #region [object]Move Channel Info(not sync)

        /// <summary>
        /// Moves channels to new positions: for each entry, the channel found at its OrgId position
        /// takes the new Id and is written into position Id - 1. All channels are read once
        /// beforehand, so OrgId always refers to positions before any move. A position no entry
        /// writes keeps its old record, so moving one channel also needs entries for the channels
        /// it displaces.
        /// </summary>
        public int MoveChannelInfo(SimplifyChannelInfoCollection simplifychannel)
        {
            int rtnValue = 33024;
            ChannelInfoCollection chs = new ChannelInfoCollection();
            this.GetAllChannelInfo(ref chs);

            foreach (SimplifyChannelInfo schannel in simplifychannel)
            {
                chs[schannel.OrgId - 1].Id = schannel.Id;
                this.ModifyChannelInfo(schannel.Id-1, chs[schannel.OrgId-1]);
            }

            setting.saveSetting();

            channels = setting.getAllChannel();

            

            return rtnValue;
        }


        #endregion

        #region [object]Get Channel Info

        /// <summary>
        /// Fills the caller's ChannelInfo from the first stored record whose GUID and downloaded
        /// flag match sch, decoding the text and Base64 forms written by SetChannelInfo. The local
        /// array shadows the channels field, so the cache is not refreshed here.
        /// </summary>
        public int GetChannelInfo(ref ChannelInfo channel, SimplifyChannelInfo sch)
        {
            int rtnValue = 33024;

            Channel[] channels = setting.getAllChannel();


            
            foreach (Channel ch in channels)
            {
                // The first match wins, so two records with the same GUID and flag cannot be told
                // apart here.
                if (sch.Downloaded == (bool)ConvertBoolean(false, ch.Downloaded) && sch.CHGUID == ch.CHGUID)
                {
                    achannel = ch;
                    break;
                }
            }

            channel.Account = achannel.Account;
            // ConvertType maps stored enum names back to enum values and falls back to a default
            // for unknown or null text.
            channel.AlbumClass = (ALBUMCLASS)ConvertType(ENUM.ALBUMCLASS, achannel.AlbumClass);
            channel.Choosed = StringToHash(achannel.Checked);
            channel.CurrentAlbum = achannel.CurrentAlbum;
            channel.Description = achannel.Description;
            channel.Id = achannel.Id;
            channel.ImagePath = achannel.ImagePath;
            channel.Keyword = achannel.Keyword;
            channel.Name = achannel.Name;
            channel.PlayStyle = (PLAYSTYLE)ConvertType(ENUM.PLAYSTYLE, achannel.PlayStyle);
            channel.Resource = (PhotoResource)ConvertType(ENUM.PhotoResource, achannel.Resource);
            channel.Source = achannel.Source;
            channel.Status = (bool)ConvertBoolean(false, achannel.InUse);
            channel.PlayAll = (bool)ConvertBoolean(false, achannel.PlayAll);
            channel.AlbumMode = (ALBUMMODE)ConvertType(ENUM.ALBUMMODE, achannel.WebMode);
            if(achannel.Password!=null)
                channel.Password = Encoding.UTF8.GetString(Convert.FromBase64String(achannel.Password));
            // CustomizedData and Download_AlbumPWD are decoded without a check, so they must hold
            // valid Base64; an empty string decodes to an empty table or list.
            channel.CustomizedData = this.StringToHash(Encoding.UTF8.GetString(Convert.FromBase64String(achannel.CustomizedData)));
            channel.PluginGUID = achannel.PluginGUID;
            channel.AlbumUnChecked = this.StringToList(achannel.AlbumUnChecked);
            channel.Downloaded = (bool)ConvertBoolean(false, achannel.Downloaded);
            channel.CHGUID = achannel.CHGUID;
            channel.ChannelURL = achannel.ChannelURL;
            channel.DownloadLimit = achannel.DownloadLimit;
            channel.IsDelete = (bool)ConvertBoolean(false, achannel.IsDelete);
            channel.ModeNumber = achannel.ModeNumber;

            // Each stored Album expands back into parallel entries, one account, id and decoded
            // password per id, with Share read at the same index as Ids. These lists are appended
            // to, so the caller's ChannelInfo should start with them empty.
            if (achannel.AlbumCollection != null)
            {
                foreach (Album ab in achannel.AlbumCollection)
                {
                    string[] tmpid = ab.Ids;
                    string accountname = ab.Account;
                    string[] share = ab.Share;
                    for (int j = 0; j < tmpid.Length; j++)
                    {
                        channel.AlbumAccount.Add(accountname);
                        channel.AlbumId.Add(tmpid[j]);
                        channel.AlbumPwd.Add(Encoding.UTF8.GetString(Convert.FromBase64String(share[j])));
                    }
                }
            }

            channel.Download_AlbumAccount = StringToList(achannel.Download_AlbumAccount);
            channel.Download_AlbumId = StringToList(achannel.Download_AlbumId);
            channel.Download_AlbumPwd = StringToList(Encoding.UTF8.GetString(Convert.FromBase64String(achannel.Download_AlbumPWD)));

            return rtnValue;
        }
        /// <summary>
        /// Fills a reduced view of the channel at a zero-based position in the store. OrgId is set
        /// equal to Id so MoveChannelInfo can still tell where the channel came from after the
        /// caller changes Id.
        /// </summary>
        public int GetSimplifyChannelInfo(ref SimplifyChannelInfo channel, int index)
        {
            int rtnValue = 33024;


            achannel = setting.getChannel(index);



            channel.Choosed = StringToHash(achannel.Checked);
            channel.Description = achannel.Description;
            channel.Id = achannel.Id;
            channel.OrgId = achannel.Id;
            channel.Name = achannel.Name;
            channel.PlayStyle = (PLAYSTYLE)ConvertType(ENUM.PLAYSTYLE, achannel.PlayStyle);
            channel.Resource = (PhotoResource)ConvertType(ENUM.PhotoResource, achannel.Resource);
            channel.Source = achannel.Source;
            channel.Status = (bool)ConvertBoolean(false, achannel.InUse);
            channel.PluginGUID = achannel.PluginGUID;
            channel.Downloaded = (bool)ConvertBoolean(false, achannel.Downloaded);
            channel.CHGUID = achannel.CHGUID;


            return rtnValue;
        }

        /// <summary>
        /// Looks up the channel by the GUID and downloaded flag already set on the argument and
        /// fills the rest in place. If nothing matches, the fields are copied from an empty
        /// Channel.
        /// </summary>
        public int GetSimplifyChannelInfo(ref SimplifyChannelInfo channel)
        {
            int rtnValue = 33024;


            Channel ch = new Channel();

            // This refreshes the cached field; GetAllSimplifyChannelInfo keeps enumerating the
            // array it held before the call, which the reassignment does not disturb.
            channels = setting.getAllChannel();

            foreach (Channel c in channels)
            {
                // Stored flags are integers, so the caller's bool becomes 1 or 0 before the
                // comparison.
                int downloaded = (int)ConvertBoolean(true, channel.Downloaded);
                if (c.CHGUID == channel.CHGUID && c.Downloaded == downloaded)
                {
                    ch = c;
                    break;
                }
            }

            channel.Choosed = StringToHash(ch.Checked);
            channel.Description = ch.Description;
            channel.Id = ch.Id;
            channel.OrgId = ch.Id;
            channel.Name = ch.Name;
            channel.PlayStyle = (PLAYSTYLE)ConvertType(ENUM.PLAYSTYLE, ch.PlayStyle);
            channel.Resource = (PhotoResource)ConvertType(ENUM.PhotoResource, ch.Resource);
            channel.Source = ch.Source;
            channel.Status = (bool)ConvertBoolean(false, ch.InUse);
            channel.PluginGUID = ch.PluginGUID;
            channel.Downloaded = (bool)ConvertBoolean(false, ch.Downloaded);
            channel.CHGUID = ch.CHGUID;

            return rtnValue;
        }


        #endregion

        #region [object]Get All ChannelInfo

        /// <summary>
        /// Rebuilds the full list of ChannelInfo objects from the store in stored order. Each
        /// record costs a full scan inside GetChannelInfo, so the work grows with the square of the
        /// channel count, and records sharing GUID and flag all come back as copies of the first of
        /// them.
        /// </summary>
        public int GetAllChannelInfo(ref ChannelInfoCollection channelcollect)
        {
            int rtnValue = 33024;
            channels = setting.getAllChannel();
            // The caller's collection is cleared first, so a reused collection does not keep old
            // entries.
            channelcollect.Clear();

            if (channels != null && channels.Length > 0)
            {

                for (int i = 0; i < channels.Length; i++)
                {
                    ChannelInfo ch = new ChannelInfo();
                    SimplifyChannelInfo sch = new SimplifyChannelInfo();
                    sch.CHGUID = channels[i].CHGUID;
                    // GUID plus downloaded flag is the key GetChannelInfo matches on.
                    sch.Downloaded = (bool)ConvertBoolean(false, channels[i].Downloaded);

                    this.GetChannelInfo(ref ch, sch);
                    channelcollect.Add(ch);

                }
            }
            else
            {
                channelcollect.Clear();
            }

            return rtnValue;
        }

        /// <summary>
        /// Builds reduced views of every cached channel, in cached order, by looking each one up
        /// again by GUID and flag. It starts from the channels field as last refreshed rather than
        /// re-reading the store.
        /// </summary>
        public int GetAllSimplifyChannelInfo(ref SimplifyChannelInfoCollection schannels)
        {
            int rtnValue = 33024;
            schannels.Clear();
            if (channels != null)
            {
                foreach (Channel ch in channels)
                {
                    SimplifyChannelInfo tempsch = new SimplifyChannelInfo();
                    tempsch.Downloaded = (bool)ConvertBoolean(false, ch.Downloaded);
                    tempsch.CHGUID = ch.CHGUID;
                    this.GetSimplifyChannelInfo(ref tempsch);
                    schannels.Add(tempsch);
                }
            }



            return rtnValue;

        }

        #endregion


        #region[private] Find ChannelForPlay

        /// <summary>
        /// Returns the channel the in-use playlist marks as current, matched by GUID and downloaded
        /// flag, or null when no playlist is in use or that channel is not in allch.
        /// </summary>
        private ChannelInfo FindInUseChannel(ChannelInfoCollection allch)
        {

            PlaylistInfo pl = generalsettings.PlaylistCollection.SearchPlayListInuse();
            if (pl == null)
                return null;

            foreach (ChannelInfo ch in allch)
            {


                // Both parts are needed because online and downloaded copies of a channel share
                // one GUID.
                if (pl.Current_Channel_Id == ch.CHGUID&&pl.CurrrentChannelIsDownload==ch.Downloaded)
                {

                    return ch;
                }

            }






            return null;
        }
        /*
         * 尋找下一個Channel設定要可使用
         * 
         */
        private ChannelInfo FindNextChooseChannel(ChannelInfoCollection allch)
        {
            // Picks the channel after the current one in the first in-use playlist, wrapping to
            // the start. The candidate order follows allch, the stored channel order, not the
            // order of Channel_Ids; each channel whose GUID is listed and whose downloaded flag
            // equals the playlist's current flag appears once.
            string next_chguid = string.Empty;
            List<string> plch = new List<string>();

            bool CurrrentChannelIsDownload=false;

            foreach (PlaylistInfo playlist in generalsettings.PlaylistCollection)
            {
                if (playlist.Inuse)
                {
                    CurrrentChannelIsDownload = playlist.CurrrentChannelIsDownload;
                    plch.Clear();
                    foreach (ChannelInfo ch in allch)
                    {
                        foreach (string plid in playlist.Channel_Ids)
                        {
                            if (ch.CHGUID == plid&& ch.Downloaded==playlist.CurrrentChannelIsDownload)
                            {
                                plch.Add(plid);
                                break;
                            }
                        }
                    }

                    


                    // For candidates [A, B, C] and current C the next GUID is A, and current A
                    // gives B. The loop does not stop at a hit, so a GUID appearing twice uses its
                    // last position.
                    for (int i = 0; i < plch.Count; i++)
                    {
                        
                        if (playlist.Current_Channel_Id == plch[i])
                        {
                            if (plch.Count > i + 1)
                            {
                                next_chguid = plch[i+1];
                            }
                            else
                            {
                                next_chguid = plch[0];
                            }
                        }
                    }
                    break;
                }
            }


            // If the current channel is not among the candidates, play restarts from the first
            // candidate; with no candidates the result is null.
            if (next_chguid == string.Empty)
            {
                if (plch.Count > 0)
                {
                    next_chguid = plch[0];
                }
            }


            // The GUID is turned back into a ChannelInfo by matching the downloaded flag too,
            // since online and downloaded copies share GUIDs.
            foreach (ChannelInfo ch in allch)
            {
                if(ch.CHGUID==next_chguid&& CurrrentChannelIsDownload==ch.Downloaded)
                    return ch;
            }


            return null;

        }
        /*
         * 尋找前一個Channel設定要可使用
         * 
         */
        private ChannelInfo FindPreviousChooseChannel(ChannelInfoCollection allch)
        {
            // Steps backwards through the in-use playlist: for candidates [A, B, C], current A
            // gives C and current B gives A. A channel is added once per matching entry in
            // Channel_Ids, and there is no fallback, so when the current channel is not a
            // candidate the search ends with an empty GUID and normally returns null.
            string previous_chguid = string.Empty;
            List<string> plch = new List<string>();
            bool CurrrentChannelIsDownload = false;
            foreach (PlaylistInfo playlist in generalsettings.PlaylistCollection)
            {
                if (playlist.Inuse)
                {
                    CurrrentChannelIsDownload = playlist.CurrrentChannelIsDownload;
                    foreach (ChannelInfo ch in allch)
                    {


                        foreach (string plid in playlist.Channel_Ids)
                        {
                            if (ch.CHGUID == plid && ch.Downloaded == playlist.CurrrentChannelIsDownload)
                            {
                                plch.Add(plid);
                            }
                        }
                    }

                    for (int i = 0; i < plch.Count; i++)
                    {
                        if (playlist.Current_Channel_Id == plch[i])
                        {
                            if (i - 1 < 0)
                            {
                                previous_chguid =plch[plch.Count - 1];
                            }
                            else
                            {
                                previous_chguid = plch[i - 1];
                            }
                            break;
                        }
                    }

                    break;
                }
            }


            foreach (ChannelInfo ch in allch)
            {
                if (ch.CHGUID == previous_chguid && CurrrentChannelIsDownload == ch.Downloaded)
                    return ch;
            }


            return null;

        }
        /*
         * 尋找第一個為可使用
         * CHGUID與playlist id是一致的
         */
        private ChannelInfo FindFirstChooseChannel(ChannelInfoCollection allch)
        {
            // Goes through every in-use playlist and returns the first channel that
            // allch.SearchChannelFirstChoosed reports for that playlist's Id, provided its
            // downloaded flag matches the playlist's current flag; otherwise null.
            ChannelInfo ch = new ChannelInfo();

            foreach (PlaylistInfo pl in generalsettings.PlaylistCollection)
            {
                if (pl.Inuse)
                {
                    ch = allch.SearchChannelFirstChoosed( pl.Id);
                    if (ch != null && ch.Downloaded == pl.CurrrentChannelIsDownload)
                        return ch;
                }
            }

            return null;
        }

        #endregion

        #region [object]FindChannelForPlay & SetChannelInuse

        /// <summary>
        /// Chooses the channel to play at start: after dropping channels outside the in-use
        /// playlist, it keeps the playlist's current channel if it is still present and otherwise
        /// takes the first chosen one. The pick is recorded as current through SetChannelInUse,
        /// which saves the settings.
        /// </summary>
        public ChannelInfo FindChannelForPlay()
        {
            ChannelInfoCollection ch_sec = new ChannelInfoCollection();
            ChannelInfo ch = new ChannelInfo();

            this.GetAllChannelInfo(ref ch_sec);

            //移除不存在播放列表的channel
            ch_sec = RemoveChannelNotInPlaylist(ch_sec);

            // An empty filtered list returns null without touching the stored current channel.
            if (ch_sec.Count > 0)
            {
                ch = this.FindInUseChannel(ch_sec);

                if (ch == null)
                {
                    ch = this.FindFirstChooseChannel(ch_sec);
                }

                if (ch != null)
                {
                    this.SetChannelInUse(ch);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }





            return ch;
        }
        /// <summary>
        /// Advances play to the next channel of the in-use playlist and records it as current.
        /// SetChannelUnUse only clears Status on the in-memory object, so nothing is saved for the
        /// old channel; the save comes from SetChannelInUse.
        /// </summary>
        public ChannelInfo GetNextChannelForPlay()
        {
            ChannelInfoCollection ch_sec = new ChannelInfoCollection();
            ChannelInfo ch = new ChannelInfo();
            ChannelInfo cur_ch = new ChannelInfo();
            this.GetAllChannelInfo(ref ch_sec);

            //移除不存在播放列表的channel
            ch_sec = RemoveChannelNotInPlaylist(ch_sec);

            cur_ch = this.FindInUseChannel(ch_sec);

            ch = this.FindNextChooseChannel(ch_sec);
            // Both objects come from the same ch_sec collection, so reference inequality means a
            // different channel; with one candidate, next equals current and its status is left
            // alone.
            if (cur_ch != null && cur_ch != ch)
            {
                this.SetChannelUnUse(cur_ch);
            }
            if (ch != null)
            {
                this.SetChannelInUse(ch);
            }


            return ch;
        }
        /// <summary>
        /// Same as GetNextChannelForPlay but steps backwards; when the current channel is not among
        /// the candidates it returns null and leaves the stored current channel unchanged.
        /// </summary>
        public ChannelInfo GetPreviousChannelForPlay()
        {
            ChannelInfoCollection ch_sec = new ChannelInfoCollection();
            ChannelInfo ch = new ChannelInfo();
            ChannelInfo cur_ch = new ChannelInfo();
            this.GetAllChannelInfo(ref ch_sec);

            //移除不存在播放列表的channel
            ch_sec = RemoveChannelNotInPlaylist(ch_sec);

            cur_ch = this.FindInUseChannel(ch_sec);

            ch = this.FindPreviousChooseChannel(ch_sec);
            if (cur_ch != null && cur_ch != ch)
            {
                this.SetChannelUnUse(cur_ch);
            }
            if (ch != null)
            {
                this.SetChannelInUse(ch);
            }

            return ch;
        }

        /// <summary>
        /// Jumps to the channel with the given Id among all channels, without the playlist filter
        /// the other play methods apply, and records it as current in the in-use playlist.
        /// </summary>
        public ChannelInfo SpecifyChannelForPlay(int channel_id)
        {
            ChannelInfoCollection ch_sec = new ChannelInfoCollection();
            ChannelInfo cur_ch = new ChannelInfo();
            ChannelInfo spc_ch = new ChannelInfo();

            this.GetAllChannelInfo(ref ch_sec);

            if (ch_sec.Count == 0)
                return null;

            cur_ch = this.FindInUseChannel(ch_sec);
            // SearchIndexbyChannelID turns the Id into a position in ch_sec, and the indexer needs
            // that position to be within range.
            spc_ch = ch_sec[ch_sec.SearchIndexbyChannelID(channel_id)];

            if (cur_ch != null && cur_ch != spc_ch)
            {
                this.SetChannelUnUse(cur_ch);
            }

            this.SetChannelInUse(spc_ch);

            return spc_ch;
        }

        /// <summary>
        /// Jumps to the channel matching the argument's GUID and downloaded flag. If none matches,
        /// spc_ch stays a new empty ChannelInfo and its values are what SetChannelInUse records.
        /// </summary>
        public ChannelInfo SpecifyChannelForPlay(ChannelInfo channel)
        {
            ChannelInfoCollection ch_sec = new ChannelInfoCollection();
            ChannelInfo cur_ch = new ChannelInfo();
            ChannelInfo spc_ch = new ChannelInfo();

            this.GetAllChannelInfo(ref ch_sec);

            if (ch_sec.Count == 0)
                return null;

            cur_ch = this.FindInUseChannel(ch_sec);
            foreach (ChannelInfo ch in ch_sec)
            {
                if (ch.CHGUID == channel.CHGUID && ch.Downloaded == channel.Downloaded)
                {
                    spc_ch = ch;
                    break;
                }
            }

            if (cur_ch != null && cur_ch != spc_ch)
            {
                this.SetChannelUnUse(cur_ch);
            }

            this.SetChannelInUse(spc_ch);

            return spc_ch;
        }


        #endregion

        #region [internal]Set Channel In Use

        /// <summary>
        /// Marks exactly the channels whose Ids are in channelid as chosen ("1") for the given
        /// playlist and every other channel as not chosen ("0"), saving each channel. If the
        /// selection is unchanged, for example [1, 3] before and [3, 1] now, it returns before
        /// writing anything.
        /// </summary>
        public int SetAllChannelInUse(List<int> channelid, PlaylistInfo playlist)
        {
            int rtnValue = 33024;
            ChannelInfoCollection chs = new ChannelInfoCollection();
            this.GetAllChannelInfo(ref chs);
            List<int> previos_chid = new List<int>();
            foreach (ChannelInfo ch in chs)
            {
                // A channel with no entry for this playlist reads as null and counts as not
                // chosen.
                if ((string)ch.Choosed[playlist.Id] == "1")
                {
                    previos_chid.Add(ch.Id);
                }
            }

            bool issamechannel = true;
            // With equal counts, every previous Id being present in channelid is taken as an
            // unchanged selection.
            if (previos_chid.Count == channelid.Count)
            {
                foreach (int cid in previos_chid)
                {
                    if (!channelid.Contains(cid))
                    {
                        issamechannel = false;
                    }

                }
                if (issamechannel)
                    return rtnValue;
            }

            foreach (ChannelInfo ch in chs)
            {
                ch.Choosed[playlist.Id] = "0";
                if (channelid.Contains(ch.Id))
                {
                    ch.Choosed[playlist.Id] = "1";
                }

                // Each channel is saved separately through ModifyChannelInfo, and the result of
                // the last call is the one returned.
                rtnValue = this.ModifyChannelInfo(ch);
            }

            return rtnValue;
        }

        /// <summary>
        /// Records the channel as current in the in-use playlist, by GUID and downloaded flag, and
        /// persists through SetGeneralSetting. SearchPlayListIndexInuse must find an in-use
        /// playlist for the index to be valid.
        /// </summary>
        private int SetChannelInUse(ChannelInfo channel)
        {
            int rtnValue = 33024;

            generalsettings.PlaylistCollection[generalsettings.PlaylistCollection.SearchPlayListIndexInuse()].Current_Channel_Id = channel.CHGUID;
            generalsettings.PlaylistCollection[generalsettings.PlaylistCollection.SearchPlayListIndexInuse()].CurrrentChannelIsDownload = channel.Downloaded;
            this.SetGeneralSetting(generalsettings);

            return rtnValue;
        }

        /// <summary>
        /// Only clears Status on the given object; nothing is written to the store, and a null
        /// channel is ignored.
        /// </summary>
        private int SetChannelUnUse(ChannelInfo channel)
        {

            int rtnValue = 33024;

            if (channel != null)
            {
                channel.Status = false;
            }

            return rtnValue;

        }
        #endregion

        #region [internal]Process After GetAlbum,GetPhoto

        /// <summary>
        /// Rewrites the channel's parallel album lists to follow the album order for its play
        /// style. SEQUENCE copies the albums as given; RANDOM reorders the albums and the channel
        /// lists with one permutation so index k still refers to the same album in all of them;
        /// LATEST and any other style leave both untouched.
        /// </summary>
        public int ProcessAlbum(ref ChannelInfo channel, ref AlbumInfoCollection albums)
        {
            int rtnValue = 33024;
            switch (channel.PlayStyle)
            {
                case PLAYSTYLE.SEQUENCE:
                    {
                        channel.AlbumId.Clear();
                        channel.AlbumAccount.Clear();
                        channel.AlbumPwd.Clear();
                        foreach (AlbumInfo ai in albums)
                        {


                            channel.AlbumId.Add(ai.Id);
                            channel.AlbumAccount.Add(ai.Account);
                            channel.AlbumPwd.Add(ai.Password);


                        }
                        break;
                    }
                case PLAYSTYLE.RANDOM:
                    {
                        // The result is used as a list of indexes into the original order; for
                        // three albums a result of [2, 0, 1] puts the third album first.
                        List<int> random = DFGeneralFunction.RandomShuffle(albums.Count);
                        AlbumInfoCollection orgalbums = new AlbumInfoCollection();
                        // A copy is taken because albums is cleared and then refilled from it.
                        albums.CopyTo(orgalbums);

                        channel.AlbumId.Clear();
                        channel.AlbumAccount.Clear();
                        channel.AlbumPwd.Clear();
                        albums.Clear();

                        for (int i = 0; i < random.Count; i++)
                        {
                            channel.AlbumId.Add(orgalbums[random[i]].Id);
                            channel.AlbumAccount.Add(orgalbums[random[i]].Account);
                            channel.AlbumPwd.Add(orgalbums[random[i]].Password);

                            albums.Add(orgalbums[random[i]]);


                        }
                        break;
                    }
                case PLAYSTYLE.LATEST:
                    {
                        break;
                    }
                default:
                    {

                        break;
                    }
            }
            return rtnValue;
        }

        /// <summary>
        /// Reorders the photo list in place for the RANDOM play style with the same
        /// copy-and-reindex steps as ProcessAlbum; the other styles leave it as it is.
        /// </summary>
        public int ProcessPhoto(ChannelInfo channel, ref PhotoInfoCollection photos)
        {
            int rtnValue = 33024;
            switch (channel.PlayStyle)
            {
                case PLAYSTYLE.RANDOM:
                    {
                        PhotoInfoCollection orgphoto = new PhotoInfoCollection();
                        photos.CopyTo(orgphoto);

                        photos.Clear();

                        List<int> random = DFGeneralFunction.RandomShuffle(orgphoto.Count);
                        for (int i = 0; i < random.Count; i++)
                        {
                            photos.Add(orgphoto[random[i]]);
                        }

                        break;
                    }

                case PLAYSTYLE.SEQUENCE:
                    {

                        break;
                    }
                case PLAYSTYLE.LATEST:
                    {

                        break;
                    }
            }
            return rtnValue;
        }

        /// <summary>
        /// Moves the channel to the next album and returns how many photos come before the new
        /// album's first photo. Only PCHOME and Picasa resources are handled; any other resource or
        /// album mode returns 0 and leaves CurrentAlbum unchanged.
        /// </summary>
        public double ChangeAlbum(ref ChannelInfo channel, AlbumInfoCollection albums, PhotoInfo photo)
        {
            double rtnValue = 0;
            switch (channel.Resource)
            {
                case PhotoResource.PCHOME:
                    switch (channel.AlbumMode)
                    {
                        case ALBUMMODE.ALBUMCLASS:
                            // Here the sum includes the album at CurrentAlbum modulo the count:
                            // with photo counts [10, 20, 30] and CurrentAlbum 1, albums 0 and 1
                            // give 30 and CurrentAlbum becomes 2. An empty collection makes the
                            // modulo throw DivideByZeroException.
                            for (int i = 0; i <= channel.CurrentAlbum % albums.Count; i++)
                            {
                                rtnValue += albums[i].PhotoCount;
                            }

                            channel.CurrentAlbum += 1;
                            break;

                        case ALBUMMODE.GENERALACCOUNT:
                        case ALBUMMODE.MYALBUM:
                            // Increment first, then wrap: with counts [10, 20, 30] and
                            // CurrentAlbum 0 it becomes 1 and returns 10; from 2 it wraps to 0 and
                            // returns 0.
                            if (++channel.CurrentAlbum >= albums.Length)
                            {
                                rtnValue = 0;
                                channel.CurrentAlbum = 0;
                            }
                            else
                            {
                                for (int i = 0; i < channel.CurrentAlbum; i++)
                                {
                                    rtnValue += albums[i].PhotoCount;
                                }
                            }
                            break;
                    }
                    break;

                case PhotoResource.Picasa:
                    switch (channel.AlbumMode)
                    {
                        case ALBUMMODE.GENERALACCOUNT:
                        case ALBUMMODE.MYALBUM:
                            if (++channel.CurrentAlbum >= albums.Length)
                            {
                                rtnValue = 0;
                                channel.CurrentAlbum = 0;
                            }
                            else
                            {
                                for (int i = 0; i < channel.CurrentAlbum; i++)
                                {
                                    rtnValue += albums[i].PhotoCount;
                                }
                            }


                            break;
                    }
                    break;
            }
            return rtnValue;
        }
        #endregion

        #endregion

        #region[public]Convert Type

        #region[enum]ConvertType

        /// <summary>
        /// Maps stored text back to one of four enum types. Known names match exactly; any other
        /// string Enum.IsDefined accepts is parsed, and anything else, null included, falls back to
        /// PhotoResource.HD, ALBUMMODE.ALBUMCLASS, ALBUMCLASS.SEARCH or PLAYSTYLE.SEQUENCE. An ENUM
        /// value with no case returns null.
        /// </summary>
        public object ConvertType(ENUM type, object source)
        {
            object rtnvalue = null;

            switch (type)
            {
                case ENUM.PhotoResource:
                    {
                        switch ((string)source)
                        {
                            case "HD": { rtnvalue = PhotoResource.HD; break; }
                            case "PCHOME": { rtnvalue = PhotoResource.PCHOME; break; }
                            case "Flickr": { rtnvalue = PhotoResource.Flickr; break; }
                            case "DORMETRO": { rtnvalue = PhotoResource.DORMETRO; break; }
                            case "Picasa": { rtnvalue = PhotoResource.Picasa; break; }
                            case "RSS": { rtnvalue = PhotoResource.RSS; break; }
                            case "ADOBEPHOTOSHOP": { rtnvalue = PhotoResource.ADOBEPHOTOSHOP; break; }
                            case "FACEBOOK": { rtnvalue = PhotoResource.FACEBOOK; break; }
                            case "PHOTOBUCKET": { rtnvalue = PhotoResource.PHOTOBUCKET; break; }
                            // For names listed above the fallback is never reached; it extends
                            // matching to any other name defined in the enum and sends null or
                            // unknown text to the default.
                            default: { rtnvalue = source is string && Enum.IsDefined(typeof(PhotoResource), source) ? Enum.Parse(typeof(PhotoResource), (string)source) : PhotoResource.HD; break; }
                        }

                        break;

                    }
                case ENUM.ALBUMMODE:
                    {
                        switch ((string)source)
                        {
                            case "MYALBUM": { rtnvalue = ALBUMMODE.MYALBUM; break; }
                            case "GENERALACCOUNT": { rtnvalue = ALBUMMODE.GENERALACCOUNT; break; }
                            case "ALBUMCLASS": { rtnvalue = ALBUMMODE.ALBUMCLASS; break; }
                            default: { rtnvalue = source is string && Enum.IsDefined(typeof(ALBUMMODE), source) ? Enum.Parse(typeof(ALBUMMODE), (string)source) : ALBUMMODE.ALBUMCLASS; break; }

                        }
                        break;
                    }
                case ENUM.ALBUMCLASS:
                    {
                        switch ((string)source)
                        {
                            case "HOT": { rtnvalue = ALBUMCLASS.HOT; break; }
                            case "PUBLISH": { rtnvalue = ALBUMCLASS.PUBLISH; break; }
                            case "RECOMMEND": { rtnvalue = ALBUMCLASS.RECOMMEND; break; }
                            case "SEARCH": { rtnvalue = ALBUMCLASS.SEARCH; break; }
                            default: { rtnvalue = source is string && Enum.IsDefined(typeof(ALBUMCLASS), source) ? Enum.Parse(typeof(ALBUMCLASS), (string)source) : ALBUMCLASS.SEARCH; break; }

                        }
                        break;
                    }
                case ENUM.PLAYSTYLE:
                    {
                        switch ((string)source)
                        {
                            case "RANDOM": { rtnvalue = PLAYSTYLE.RANDOM; break; }
                            case "SEQUENCE": { rtnvalue = PLAYSTYLE.SEQUENCE; break; }
                            case "LATEST": { rtnvalue = PLAYSTYLE.LATEST; break; }
                            default: { rtnvalue = source is string && Enum.IsDefined(typeof(PLAYSTYLE), source) ? Enum.Parse(typeof(PLAYSTYLE), (string)source) : PLAYSTYLE.SEQUENCE; break; }

                        }
                        break;
                    }
                default: break;
            }

            return rtnvalue;
        }

        #endregion

        #region[boolean] Convert boolean

        /// <summary>
        /// 如果為true,會將 true 轉為 1 , false 轉為 0
        /// 如果為 false,會將 1 轉為 true , 0 轉為 false
        /// </summary>
        /// <param name="flag">會先判斷 flag 決定要執行的動作</param>
        /// <param name="source">根據flag給予不同型態的source</param>
        private object ConvertBoolean(bool flag, object source)
        {
            // The caller picks the direction and must pass a bool when flag is true and an int
            // when it is false, otherwise the unboxing cast throws InvalidCastException. In the
            // int direction only exactly 1 maps to true, so 2 or -1 read as false.
            object rtnvalue = null;
            if (flag)
            {
                if ((bool)source)
                {
                    rtnvalue = 1;
                }
                else
                {
                    rtnvalue = 0;
                }

            }
            else
            {
                if ((int)source == 1)
                {
                    rtnvalue = true;
                }
                else
                {
                    rtnvalue = false;
                }
            }

            return rtnvalue;
        }

        #endregion

        #endregion

        #region [public]Playlist

        /// <summary>
        /// Adds one GUID to the playlist with the given Id, then rewrites that playlist's list in
        /// stored channel order, dropping GUIDs with no stored channel and duplicates, and saves.
        /// Nothing happens if the GUID is already listed or no playlist has that Id.
        /// </summary>
        public void AddChannelIdtoPlaylist(string channelid, string playlistid)
        {
            channels = setting.getAllChannel();

            foreach (PlaylistInfo p in generalsettings.PlaylistCollection)
            {
                if (p.Id == playlistid && !p.Channel_Ids.Contains(channelid))
                {

                    p.Channel_Ids.Add(channelid);


                    //排序
                    List<string> seldatas = new List<string>();


                    // For channels stored as [A, B, C] and a playlist [C, A] gaining B, the result
                    // is [A, B, C]; a GUID stored twice, as online and downloaded copies, still
                    // appears once.
                    foreach (Channel ch in channels)
                    {
                        if (p.Channel_Ids.Contains(ch.CHGUID) && !seldatas.Contains(ch.CHGUID))
                        {
                            seldatas.Add(ch.CHGUID);
                        }
                    }

                    p.Channel_Ids.Clear();
                    p.Channel_Ids.AddRange(seldatas.ToArray());
                    this.SetGeneralSetting(generalsettings);
                    break;
                }
            }
        }

        /// <summary>
        /// Batch form: each new GUID is appended and the list re-sorted at once, then the settings
        /// are saved once for the matched playlist, even when every GUID was already listed.
        /// </summary>
        public void AddChannelIdtoPlaylist(List<string> channelid, string playlistid)
        {
            channels = setting.getAllChannel();

            foreach (PlaylistInfo p in generalsettings.PlaylistCollection)
            {
                if (p.Id == playlistid)
                {
                    foreach (string cid in channelid)
                    {
                        if (!p.Channel_Ids.Contains(cid))
                        {
                            p.Channel_Ids.Add(cid);


                            //排序
                            List<string> seldatas = new List<string>();


                            foreach (Channel ch in channels)
                            {
                                if (p.Channel_Ids.Contains(ch.CHGUID) && !seldatas.Contains(ch.CHGUID))
                                {
                                    seldatas.Add(ch.CHGUID);
                                }
                            }

                            p.Channel_Ids.Clear();
                            p.Channel_Ids.AddRange(seldatas.ToArray());
                        }
                    }


                    this.SetGeneralSetting(generalsettings);
                    break;
                }
            }
        }


        /// <summary>
        /// Replaces the playlist with the same Id by changelist, its channel GUIDs reordered to
        /// stored channel order, then re-sorts the playlists by name and saves. Iteration runs over
        /// a copy so the real collection can change inside the loop. An unknown Id changes nothing.
        /// </summary>
        public void UpdatePlaylist(PlaylistInfo changelist)
        {
            PlaylistInfoCollection pls = new PlaylistInfoCollection();
            this.generalsettings.PlaylistCollection.CopyTo(pls);
            int i = 0;
            foreach (PlaylistInfo p in pls)
            {
                if (p.Id == changelist.Id)
                {
                    this.generalsettings.PlaylistCollection.Remove(p);

                    channels = setting.getAllChannel();

                    //排序
                    List<string> seldatas = new List<string>();


                    foreach (Channel ch in channels)
                    {
                        if(changelist.Channel_Ids.Contains(ch.CHGUID)&&!seldatas.Contains(ch.CHGUID))
                        {
                            seldatas.Add(ch.CHGUID);
                        }
                    }

                    changelist.Channel_Ids.Clear();
                    changelist.Channel_Ids.AddRange(seldatas.ToArray());


                    // Inserting at the old index is followed by a name sort, so the final position
                    // depends only on the playlist name.
                    this.generalsettings.PlaylistCollection.Insert(i, changelist);
                    this.generalsettings.PlaylistCollection.SortByPlaylistName();
                    this.SetGeneralSetting(this.generalsettings);
                    break;
                }
                i++;
            }
        }

        /// <summary>
        /// Removes the GUID from the playlist with the given Id and saves straight away; the loop
        /// keeps going, so several playlists with that Id would each be changed and saved.
        /// </summary>
        public void RemoveChannelIdtoPlaylist(string channelid, string playlistid)
        {
            foreach (PlaylistInfo p in generalsettings.PlaylistCollection)
            {
                if (p.Id == playlistid && p.Channel_Ids.Contains(channelid))
                {
                    p.Channel_Ids.Remove(channelid);
                    this.SetGeneralSetting(generalsettings);
                }
            }
        }

        /// <summary>
        /// Re-sorts the GUID list of every playlist containing the channel into stored channel
        /// order, then saves once whether or not anything changed.
        /// </summary>
        public void SortPlaylistChannelids(ChannelInfo ch)
        {
            foreach (PlaylistInfo p in generalsettings.PlaylistCollection)
            {
                
                
                if(p.Channel_Ids.Contains(ch.CHGUID))
                {
                    channels = setting.getAllChannel();



                    //排序
                    List<string> seldatas=new List<string>();


                    foreach (Channel c in channels)
                    {
                        if (p.Channel_Ids.Contains(c.CHGUID) && !seldatas.Contains(c.CHGUID))
                        {
                            seldatas.Add(c.CHGUID);
                        }
                    }

                    p.Channel_Ids.Clear();
                    p.Channel_Ids.AddRange(seldatas.ToArray());

                }
            }
            this.SetGeneralSetting(generalsettings);
        }

        /// <summary>
        /// Makes the playlist with the argument's Id the only one in use; if no Id matches, every
        /// playlist ends up not in use. Matching is by Id, so any PlaylistInfo carrying the right
        /// Id works.
        /// </summary>
        public void SetPlaylistInuse(PlaylistInfo playlist)
        {
            for (int i = 0; i < generalsettings.PlaylistCollection.Count; i++)
            {
                if (generalsettings.PlaylistCollection[i].Inuse)
                {
                    generalsettings.PlaylistCollection[i].Inuse = false;
                }

            }

            for (int i = 0; i < generalsettings.PlaylistCollection.Count; i++)
            {
                if (generalsettings.PlaylistCollection[i].Id == playlist.Id)
                {
                    generalsettings.PlaylistCollection[i].Inuse = true;
                }
            }

            this.SetGeneralSetting(generalsettings);
        }

        /// <summary>
        /// Returns a filtered copy of the channels for the in-use playlist and leaves the argument
        /// unchanged. A channel is dropped when its GUID is not listed in the playlist or its
        /// Choosed entry for the playlist is "0"; while a current channel exists, channels whose
        /// downloaded flag differs from the playlist's current flag are dropped too, so only copies
        /// of the same kind as the current channel remain.
        /// </summary>
        public ChannelInfoCollection RemoveChannelNotInPlaylist(ChannelInfoCollection channels)
        {
            ChannelInfoCollection allch = new ChannelInfoCollection();

            channels.CopyTo(allch);

            ChannelInfo ch_inuse = FindInUseChannel(channels);

            foreach (PlaylistInfo playlist in generalsettings.PlaylistCollection)
            {
                if (playlist.Inuse)
                {

                    foreach (ChannelInfo ch in channels)
                    {
                        // A missing Choosed entry reads as null, which is not "0", so such a
                        // channel is kept.
                        if (!playlist.Channel_Ids.Contains(ch.CHGUID) || (string)ch.Choosed[playlist.Id] == "0")
                        {
                            allch.Remove(ch);
                        }
                        else
                        {
                            if (ch_inuse != null)
                            {
                                    //當前正在播放非下載但不属於該播放列表了，則停止
                                    if (ch.Downloaded != playlist.CurrrentChannelIsDownload)
                                    {
                                        allch.Remove(ch);
                                    }
                            }
                            else
                            {

                                if ((ch_inuse == null) && (string)ch.Choosed[playlist.Id] == "0")
                                {
                                    allch.Remove(ch);
                                }

                            }
                        }
                    }
                }
            }

            return allch;
        }

        #endregion

        #region[public] Add / Delete Playlist

        /// <summary>
        /// The new playlist is added and the collection sorted by name before saving.
        /// </summary>
        public void AddPlaylist(PlaylistInfo playlist)
        {
            generalsettings.PlaylistCollection.Add(playlist);
            generalsettings.PlaylistCollection.SortByPlaylistName();
            SetGeneralSetting(generalsettings);
        }

        /// <summary>
        /// Only the playlist entry is removed; channels keep their Choosed entries keyed by its Id.
        /// </summary>
        public void DeletePlaylist(PlaylistInfo playlist)
        {
            generalsettings.PlaylistCollection.Remove(playlist);
            SetGeneralSetting(generalsettings);
        }

        #endregion

        #region [public]Convert

        /// <summary>
        /// Flattens a table into url-encoded pairs, each followed by "&amp;", so {a: "1", b: "x y"}
        /// becomes "a=1&amp;b=x+y&amp;" in the table's enumeration order, which Hashtable does not
        /// fix. Keys and values must be strings; null gives an empty string.
        /// </summary>
        public string HashToString(Hashtable h)
        {
            if (h == null)
                return string.Empty;

            string tmp = string.Empty;


            foreach (DictionaryEntry entry in h)
            {
                tmp += HttpUtility.UrlEncode((string)entry.Key) + "=" + HttpUtility.UrlEncode((string)entry.Value) + "&";
            }



            return tmp;

        }


        /// <summary>
        /// Concatenates the flattened tables with no separator; StringToListHash recovers them only
        /// by counting three pairs per table.
        /// </summary>
        public string ListHashToString(List<Hashtable> lh)
        {
            if (lh == null)
                return string.Empty;

            string tmplh = string.Empty;

            foreach (Hashtable h in lh)
            {
                tmplh += HashToString(h);
            }

            return tmplh;
        }

        /// <summary>
        /// Splits flattened text into tables of three pairs each. For
        /// "a=1&amp;b=2&amp;c=3&amp;d=4&amp;" it returns one table {a, b, c}; the trailing pair is
        /// dropped because a table is only added after its third pair. A key repeated inside one
        /// group makes Hashtable.Add throw ArgumentException.
        /// </summary>
        public List<Hashtable> StringToListHash(string s)
        {
            if (s == null || s == string.Empty)
                return new List<Hashtable>();

            List<Hashtable> rtn = new List<Hashtable>();

            Hashtable h = new Hashtable();

            // The lazy pattern takes the text up to the first "=" as the key and up to the next
            // "&" as the value; UrlEncode escapes "=" and "&" inside values, so text built by
            // HashToString splits cleanly.
            Regex re = new Regex(@"(.*?)=(.*?)&");
            MatchCollection matches = re.Matches(s);

            string key = string.Empty;
            string value = string.Empty;

            int count = 0;

            foreach (Match m in matches)
            {
                count++;
                key = HttpUtility.UrlDecode(m.Groups[1].Value);
                value = HttpUtility.UrlDecode(m.Groups[2].Value);
                h.Add(key, value);

                if (count == 3)
                {
                    rtn.Add((Hashtable)h.Clone());
                    h.Clear();
                    count = 0;
                }
            }

            return rtn;


        }

        /// <summary>
        /// Inverse of HashToString: text without a trailing "&amp;" loses its last pair, and a
        /// repeated key throws ArgumentException from Hashtable.Add.
        /// </summary>
        public Hashtable StringToHash(string data)
        {
            Hashtable h = new Hashtable();
            if (data == null || data == string.Empty)
                return h;


            Regex re = new Regex(@"(.*?)=(.*?)&");
            MatchCollection matches = re.Matches(data);

            string key = string.Empty;
            string value = string.Empty;
            foreach (Match m in matches)
            {
                key = HttpUtility.UrlDecode(m.Groups[1].Value);
                value = HttpUtility.UrlDecode(m.Groups[2].Value);
                h.Add(key, value);
            }

            return h;


        }

        /// <summary>
        /// Stores a list as a table keyed "0", "1", and so on by position, then flattens it, so
        /// ["x", "y"] becomes "0=x&amp;1=y&amp;" with the pairs in any order. A null or empty list
        /// gives an empty string.
        /// </summary>
        public string ListToString(List<string> list)
        {
            Hashtable h = new Hashtable();
            string stringlist = string.Empty;

            if (list == null||list.Count==0)
            {
                return stringlist;
            }

            int i = 0;
            foreach (string id in list)
            {
                h.Add(i.ToString(), id);
                i++;
            }
            stringlist = HashToString(h);
            return stringlist;
        }

        /// <summary>
        /// Rebuilds a list from ListToString text by reading keys "0" to Count-1 in order, which
        /// restores the original order whatever order the pairs were stored in. Values under keys
        /// that are not such indexes are appended afterwards unless already present, so
        /// "0=a&amp;k=b&amp;" gives [a, b].
        /// </summary>
        public List<string> StringToList(string stringlist)
        {
            Hashtable hashtable = new Hashtable();
            List<string> rtnlist = new List<string>();
            if (stringlist == null || stringlist == string.Empty)
                return rtnlist;


            hashtable = StringToHash(stringlist);

            for (int i = 0; i < hashtable.Count; i++)
            {
                if (hashtable.ContainsKey(i.ToString()))
                    rtnlist.Add((string)hashtable[i.ToString()]);
            }

            if (rtnlist.Count != hashtable.Count)
            {
                foreach (DictionaryEntry h in hashtable)
                {
                    if (!rtnlist.Contains((string)h.Value))
                        rtnlist.Add((string)h.Value);
                }
            }

            return rtnlist;

        }

        #endregion

        #region [public] Change albumset
        /// <summary>
        /// Positions the channel on the album with the given Id and returns the photo count of the
        /// albums before it; counts [10, 20, 30] and the third album give 30 and CurrentAlbum 2. An
        /// Id not present sets CurrentAlbum to the album count and returns the total of all photos.
        /// </summary>
        public double ChangeSpecifyAlbum(ref ChannelInfo ch, ref AlbumInfoCollection albums, string albumid)
        {
            double rtnValue = 0;
            double count = 0;
            foreach (AlbumInfo album in albums)
            {
                if (album.Id == albumid)
                    break;
                
                else
                {
                    
                    rtnValue += album.PhotoCount;
                    count++;
                   
                }
            }
            ch.CurrentAlbum = (int)count;
            return rtnValue;
        }

        /// <summary>
        /// Toggles the album between unchecked and checked for this channel and saves the channel
        /// through ModifyChannelInfo, which works on a clone.
        /// </summary>
        public int ChangeCheckedAlbum(ref ChannelInfo channel, string albumid)
        {
            int rtnValue = 33024;
            if(channel.AlbumUnChecked.Contains(albumid))
            {
                channel.AlbumUnChecked.Remove(albumid);
            }
            else
            {
                channel.AlbumUnChecked.Add(albumid);
            }
            rtnValue=this.ModifyChannelInfo(channel);

            return rtnValue;
        }

        #endregion

        #region[public] for download
        /// <summary>
        /// Gives each photo its album GUID and a save folder of DownloadPath + channel GUID + "\" +
        /// album GUID + "\", keeping the photos in their original order. Photos without an album Id
        /// go to a fixed untitled-album folder; photos whose album Id matches no album are dropped
        /// from the list.
        /// </summary>
        public void ProcessDownloadPhotos(ChannelInfo org_ch, AlbumInfoCollection albums, ref PhotoInfoCollection photos)
        {
            ChannelInfo ch = org_ch.Clone();
            PhotoInfoCollection orgphotos = new PhotoInfoCollection();
            photos.CopyTo(orgphotos);
            photos.Clear();
            string noalbumguid = "DORMETRO-Untitled-Album";
            foreach (PhotoInfo photo in orgphotos)
            {
                if (photo.AlbumId == null)
                {
                    photo.AlbumGUID = noalbumguid;
                    photo.SavePath = this.generalsettings.DownloadPath + ch.CHGUID + @"\" + noalbumguid + @"\";
                    photos.Add(photo);
                    // DFGeneralFunction.CheckDirectory is called for each photo as it is placed,
                    // so an album's folder is passed to it once per photo.
                    DFGeneralFunction.CheckDirectory(photo.SavePath);
                    continue;
                }
                foreach (AlbumInfo album in albums)
                {
                    if (album.Id == photo.AlbumId)
                    {
                        photo.AlbumGUID = album.AlbumGUID;
                        photo.SavePath = this.generalsettings.DownloadPath + ch.CHGUID + @"\" + photo.AlbumGUID + @"\";
                        photos.Add(photo);
                        DFGeneralFunction.CheckDirectory(photo.SavePath);
                        break;
                    }
                }
            }




        }

        /// <summary>
        /// Deletes channels by 1-based Id together with their downloaded data: the download folder
        /// of each doomed downloaded channel is deleted, channels.xml under the download path is
        /// rewritten with the surviving downloaded channels, the records are removed and the rest
        /// renumbered, and each GUID leaves the playlists unless an online copy survives.
        /// </summary>
        public void DeleteDownloadChannel(List<int> channelid)
        {
            ChannelInfoCollection allch = new ChannelInfoCollection();
            GetAllChannelInfo(ref allch);



            List<string> delplid = new List<string>();


            // Every doomed GUID is collected here, including GUIDs other records still use; the
            // playlist step at the end decides per GUID.
            foreach (ChannelInfo ch in allch)
            {
                foreach (int cid in channelid)
                {
                    if (cid == ch.Id)
                    {
                        delplid.Add(ch.CHGUID);
                    }
                }
            }




            foreach(ChannelInfo delch in allch)
            {
                if (delch.Downloaded)
                {
                    foreach (int cid in channelid)
                    {


                        if (delch.Id == cid)
                        {
                            // The folder named after the GUID is deleted as a whole, taking the
                            // files of all its albums with it.
                            DFGeneralFunction.DeleteDirectory(generalsettings.DownloadPath + delch.CHGUID);
                        }
                    }
                }
            }




            // Surviving downloaded channels are collected before any deletion so the rewritten XML
            // list matches what will remain.
            ChannelInfoCollection chDownload = new ChannelInfoCollection();

            foreach (ChannelInfo ch in allch)
            {
                bool bremove = false;
                
                if (ch.Downloaded)
                {
                    foreach (int chid in channelid)
                    {
                        if (ch.Id == chid)
                        {
                            bremove = true;
                        }
                    }
                    if (!bremove)
                    {
                        chDownload.Add(ch);
                    }
                }
            }

            DFGeneralFunction.CheckDirectory(generalsettings.DownloadPath);

            //remove channels and renew channel file

            DFXMLModule.Instance.ChannelFileName = generalsettings.DownloadPath + "channels.xml";
            // The XML entries keep only descriptive fields plus the choosed text, flattened the
            // same way as in the main store.
            List<XMLChannelInfo> xmlchs = new List<XMLChannelInfo>();
            foreach (ChannelInfo ch in chDownload)
            {
                XMLChannelInfo xmlch = new XMLChannelInfo();
                xmlch.id = ch.CHGUID;
                xmlch.name = ch.Name;
                xmlch.description = ch.Description;
                xmlch.pluginguid = ch.PluginGUID;
                xmlch.resource = ch.Resource.ToString();
                xmlch.playstyle=ch.PlayStyle.ToString();
                xmlch.account = ch.Account;
                xmlch.albummode = ch.AlbumMode.ToString();
                xmlch.albumclass = ch.AlbumClass.ToString();
                xmlch.choosed = HashToString(ch.Choosed);
                


                xmlchs.Add(xmlch);
            }

            DFXMLModule.Instance.ChannelInfoList = xmlchs;
            DFXMLModule.Instance.SetChannelCollection();





            //remove channel in setting
            for (int i = channelid.Count - 1; i >= 0; i--)
            {

                // Positions are taken as Id - 1 and removed from the end, so channelid needs
                // ascending order; the store and allch are trimmed in step.
                setting.deleteChannel(channelid[i] - 1);

                allch.RemoveAt(channelid[i] - 1);
            }
            foreach (ChannelInfo ch in allch)
            {
                ch.Id = allch.SearchIndexbyChannelID(ch.Id) + 1;
                //2010/12/11 add to reset albumid don't match with current photo resource
                ch.Download_AlbumAccount.Clear();
                // Every surviving channel loses its download album lists while it is renumbered,
                // not only channels linked to the deleted ones.
                ch.Download_AlbumId.Clear();
                ch.Download_AlbumPwd.Clear();
                ModifyChannelInfo(ch.Id - 1, ch);
            }

            setting.saveSetting();


            //把播放列表的該channel id拿掉
            foreach (string guid in delplid)
                foreach (PlaylistInfo pl in generalsettings.PlaylistCollection)
                {
                    // del is set when an online (non-downloaded) record with the same GUID
                    // survives; only while it stays false is the GUID removed from the playlist.
                    bool del = false;
                    foreach (ChannelInfo ch in allch)
                    {
                        if (ch.CHGUID == guid)
                        {
                            if (!ch.Downloaded)
                            {
                                del = true;
                                break;
                            }

                        }
                    }
                    if (!del)
                    {
                        RemoveChannelIdtoPlaylist(guid, pl.Id);
                    }
                }

            //rsync channels
            channels = setting.getAllChannel();
            
        }


        /// <summary>
        /// Deletes channels named by GUID and downloaded flag and cleans up their downloaded data
        /// without renumbering. Folders are deleted for every downloaded channel whose GUID appears
        /// in delch, whatever flag the entry carries; channels.xml is rewritten with the other
        /// downloaded channels, and GUIDs held by a single record leave every playlist.
        /// </summary>
        public void DeleteDownloadChannel(List<SimplifyChannelInfo> delch)
        {
            ChannelInfoCollection allch = new ChannelInfoCollection();
            GetAllChannelInfo(ref allch);

            //判斷刪除的guid為已經download離線的guid
            List<string> dropdownloadguids = new List<string>();
            foreach (SimplifyChannelInfo sch in delch)
            {
                // Counting stops at two; a GUID found exactly once is removed from playlists at
                // the end.
                int count = 0;
                

                foreach (ChannelInfo ch in allch)
                {
                    if (sch.CHGUID == ch.CHGUID)
                    {
                        count++;
                        if (count == 2)
                            break;
                    }
                }   

                if (count == 1)
                {
                    dropdownloadguids.Add(sch.CHGUID);
                }
            }




            //依照刪除的簡約化channel去刪除已下載的實際資料
            foreach (ChannelInfo delch2 in allch)
            {
                if (delch2.Downloaded)
                {
                    foreach (SimplifyChannelInfo sch in delch)
                    {
                        if (delch2.CHGUID == sch.CHGUID)
                        {
                            DFGeneralFunction.DeleteDirectory(generalsettings.DownloadPath + delch2.CHGUID);
                        }
                    }
                }
            }





            ChannelInfoCollection chDownload = new ChannelInfoCollection();

            foreach (ChannelInfo ch in allch)
            {
                bool bremove = false;


                if (ch.Downloaded)
                {
                    foreach (SimplifyChannelInfo sch in delch)
                    {
                        if (ch.CHGUID == sch.CHGUID)
                        {
                            bremove = true;
                        }
                    }
                    if (!bremove)
                    {
                        chDownload.Add(ch);
                    }
                }
            }

            DFGeneralFunction.CheckDirectory(generalsettings.DownloadPath);

            //remove channels and renew channel file
            #region write new channel.xml

            DFXMLModule.Instance.ChannelFileName = generalsettings.DownloadPath + "channels.xml";
            List<XMLChannelInfo> xmlchs = new List<XMLChannelInfo>();
            foreach (ChannelInfo ch in chDownload)
            {
                XMLChannelInfo xmlch = new XMLChannelInfo();
                xmlch.id = ch.CHGUID;
                xmlch.name = ch.Name;
                xmlch.description = ch.Description;
                xmlch.pluginguid = ch.PluginGUID;
                xmlch.resource = ch.Resource.ToString();
                xmlch.playstyle = ch.PlayStyle.ToString();
                xmlch.account = ch.Account;
                xmlch.albummode = ch.AlbumMode.ToString();
                xmlch.albumclass = ch.AlbumClass.ToString();
                xmlch.choosed = HashToString(ch.Choosed);
                xmlchs.Add(xmlch);
            }

            DFXMLModule.Instance.ChannelInfoList = xmlchs;
            DFXMLModule.Instance.SetChannelCollection();

            #endregion




            //remove channel in setting
            #region del channels.xml channel
            foreach (SimplifyChannelInfo sch in delch)
            {

                // Re-read for each entry because every deletion shifts later positions; the same
                // index trims allch, which was read in the same order.
                Channel[] plch = setting.getAllChannel();

                for (int i = 0; i < plch.Length; i++)
                {
                    if (sch.CHGUID == plch[i].CHGUID && (int)ConvertBoolean(true, sch.Downloaded) == plch[i].Downloaded)
                    {
                        setting.deleteChannel(i);
                        allch.RemoveAt(i);
                        break;
                    }

                }
            }
            #endregion




            #region clear channels.xml album account,id,pwd
            // Remaining channels whose GUID matches a deleted non-downloaded entry have their
            // download album lists cleared and are saved through ModifyChannelInfo.
            foreach (ChannelInfo ch in allch)
            {

                foreach (SimplifyChannelInfo sch in delch)
                {
                    if (!sch.Downloaded && sch.CHGUID == ch.CHGUID)
                    {
                        //2010/12/11 add to reset albumid don't match with current photo resource
                        ch.Download_AlbumAccount.Clear();
                        ch.Download_AlbumId.Clear();
                        ch.Download_AlbumPwd.Clear();
                        ModifyChannelInfo(ch);
                        break;
                    }
                }


            }
            #endregion

            setting.saveSetting();


            //把播放清單的該channel id拿掉
            foreach (string guid in dropdownloadguids)
                foreach (PlaylistInfo pl in generalsettings.PlaylistCollection)
                {
                    RemoveChannelIdtoPlaylist(guid, pl.Id);

                }

            //rsync channels
            channels = setting.getAllChannel();

        }

        


        #endregion

        #region[private] Modify Channel Info in DORMETRO_Monaco
        /// <summary>
        /// Updates the name and choosed text of the matching channel in the download path's
        /// channels.xml and writes the whole list back. A read failure is caught and leaves the
        /// list empty, so nothing is written; with no matching GUID nothing is written either.
        /// </summary>
        private void ModifyXMLChannelInfo(ChannelInfo channel)
        {
            DFXMLModule.Instance.ChannelFileName = this.generalsettings.DownloadPath + "channels.xml";
            List<XMLChannelInfo> getchs = new List<XMLChannelInfo>();



            try
            {
                getchs = DFXMLModule.Instance.GetChannelCollection();
            }
            catch (Exception)
            {
                
            }
            for (int i = 0; i < getchs.Count; i++)
            {
                if (getchs[i].id == channel.CHGUID)
                {
                    getchs[i].name = channel.Name;
                    getchs[i].choosed = HashToString(channel.Choosed);
                    DFXMLModule.Instance.ChannelInfoList = getchs;
                    DFXMLModule.Instance.SetChannelCollection();
                    break;
                }
            }
        }

        /// <summary>
        /// Renames the album whose GUID matches in the channel's albums.xml, found at DownloadPath
        /// + channel GUID + "\albums.xml", then writes the list back even when no album matched.
        /// </summary>
        public void ModifyXMLAlbumInfo(ChannelInfo ch,AlbumInfo album)
        {
            DFXMLModule.Instance.AlbumFileName = generalsettings.DownloadPath + ch.CHGUID + @"\" + "albums.xml";
            List<XMLAlbumInfo> xmlalbums = DFXMLModule.Instance.GetAlbumCollection();
            foreach (XMLAlbumInfo xmlalbum in xmlalbums)
            {
                if (xmlalbum.guid == album.AlbumGUID)
                {
                    xmlalbum.name = album.Title;
                    break;
                }
            }

            DFXMLModule.Instance.AlbumInfoList = xmlalbums;
            DFXMLModule.Instance.SetAlbumCollection();
        }
        #endregion

        
    }
}
