using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using DigitalFrame.StructureDefine;
using DigitalFrame.MessageDefine;
using DigitalFrame.HostPluginModule;
using DigitalFrame.SettingManager;
using DigitalFrame.GeneralFunction;
using DigitalFrame.PluginInterface;
using DigitalFrame.ImageModule;
using DigitalFrame.XMLModule;

namespace DigitalFrame
{
    public partial class DFControlCenter : System.Windows.Forms.Form
    {
        /// <summary>
        /// Central dispatcher for commands from the UI and the task manager. cmd is always an int
        /// message code. What target, param1 and param2 hold depends on the code. The download
        /// commands are handled first in the if-chain, and the switch below then handles the rest.
        /// Always returns DFR_CC_OK unless a case returns early.
        /// </summary>
        public int SendMsg(object cmd, object target, object from, object to, object param1, object param2)
        {
            // result is never reassigned in this method. Early exits return it, DFR_CC_OK, or a
            // literal 0 in the playlist checks, so callers always receive the success code from
            // this method.
            int result = DFResult.DFR_CC_OK;

            #region 下載管理
            // cmd is unboxed to int on each comparison, so a cmd that is not a boxed int throws
            // InvalidCastException before any branch runs. The same unboxing is repeated for every
            // download code below and again for the switch.
            if ((int)cmd == UIActionMsg.MSG_ADD_DOWNLOAD)
            {
                // The download timer is stopped while the queues are changed, so its tick does not
                // read half-changed lists. It is restarted at the end.
                DownloadTimer.Stop();
                // target is expected to be a ChannelInfo. The as-cast gives null for any other
                // type, and the Clone call on it then throws NullReferenceException.
                ChannelInfo downinfo = (target as ChannelInfo).Clone();
                // waitinfo stays a fresh ChannelInfo when the channel is not queued. Its album
                // lists are still read at the end of the branch, where an empty list means nothing
                // was waiting.
                ChannelInfo waitinfo = new ChannelInfo();
                // Clears any old thread status for this channel, so an earlier Cancel or Pause
                // does not carry over to the new download.
                if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(downinfo.CHGUID))
                {
                    DownloadThreadStatus.Remove(downinfo.CHGUID);
                }
                // A new entry takes the next id after the current channel count. If a downloaded
                // entry already exists, the id is taken back by one below.
                downinfo.Id = allchannelinfo.Count + 1;
                // The request is always turned into the downloaded record of the twin pair,
                // whatever Downloaded value the caller sent, so the GUID search in the loop below
                // only finds the downloaded twin.
                downinfo.Downloaded = true;
                // isexist records whether a downloaded record with this GUID was already stored.
                // It chooses between the update path inside the loop and SetChannelInfo for a new
                // record further down.
                bool isexist = false;
                ChannelInfoCollection downcollection = new ChannelInfoCollection();
                allchannelinfo.CopyTo(downcollection);
                // If the channel is already waiting in the queue, its album lists are kept in
                // waitinfo, so albums queued earlier are not lost when the entry is replaced.
                int waitindex = DownloadList.SearchIndexbyChannelGUID(downinfo.CHGUID);
                // SearchIndexbyChannelGUID returns -1 when no queued entry has this GUID, and
                // waitinfo then stays empty.
                if (waitindex != -1)
                {
                    // The queued entry is removed from DownloadList further down and replaced by
                    // downinfo, so its album lists are read from this copy rather than from the
                    // list.
                    waitinfo = DownloadList[waitindex].Clone();
                }
                // Merges the albums of this request into the waiting copy.
                AddMissingDownloadAlbums(waitinfo, downinfo);
                // A request with no albums means the whole channel, so the per-album list of the
                // waiting entry is dropped.
                if (waitindex != -1 && (downinfo.Download_AlbumId == null || downinfo.Download_AlbumId.Count == 0))
                {
                    waitinfo.Download_AlbumId.Clear();
                    waitinfo.Download_AlbumAccount.Clear();
                    waitinfo.Download_AlbumPwd.Clear();
                }

                // Looks for an existing downloaded entry with this GUID. A copy of allchannelinfo
                // is used because ModifyChannelInfo saves changes during the loop.
                for (int j = 0; j < downcollection.Count; j++)
                {
                    ChannelInfo existinfo = downcollection[j];
                    // Because downinfo.Downloaded was set to true above, only a downloaded record
                    // with the same GUID passes this test. Stored records with this GUID are
                    // skipped here and read in the inner loop instead.
                    if (existinfo.CHGUID != downinfo.CHGUID || existinfo.Downloaded != downinfo.Downloaded)
                    {
                        continue;
                    }
                    // Takes the album lists and id of the non-downloaded twin with the same GUID.
                    // A channel is stored twice, once per Downloaded value.
                    foreach (ChannelInfo sourceinfo in downcollection)
                    {
                        if (sourceinfo.CHGUID == existinfo.CHGUID && !sourceinfo.Downloaded)
                        {
                            CopyDownloadAlbums(existinfo, sourceinfo);
                            existinfo.Id = sourceinfo.Id;
                            break;
                        }
                    }
                    // Undoes the +1 taken above, because no new record is added. The id ends as
                    // allchannelinfo.Count. Example: with 7 records the id goes from 8 back to 7.
                    downinfo.Id = downinfo.Id - 1;
                    isexist = true;
                    // A request that names albums takes the merge path. A request with a null or
                    // empty album list takes the else path, which stands for the whole channel.
                    if (downinfo.Download_AlbumId != null && downinfo.Download_AlbumId.Count > 0)
                    {
                        // Only when the request brings new albums are the twin and the request
                        // saved with the merged list.
                        if (AddMissingDownloadAlbums(downinfo, existinfo))
                        {
                            // The call above uses downinfo as the destination and existinfo, now
                            // holding the stored twin's list, as the source. It is true only when
                            // the twin had albums missing from the request. downinfo then holds
                            // the union, which is copied to the stored twin and saved here.
                            foreach (ChannelInfo sourceinfo in downcollection)
                            {
                                if (sourceinfo.CHGUID == existinfo.CHGUID && !sourceinfo.Downloaded)
                                {
                                    // The stored twin takes downinfo's merged list and is saved
                                    // before downinfo, so both saved records carry the same album
                                    // set.
                                    CopyDownloadAlbums(sourceinfo, downinfo);
                                    DFSM.ModifyChannelInfo(sourceinfo);
                                    break;
                                }
                            }
                            // downinfo is saved as the downloaded record. Its Id is the value set
                            // above, not the id copied onto existinfo.
                            DFSM.ModifyChannelInfo(downinfo);
                        }
                    }
                    else
                    {
                        // A request with no albums clears the saved album selection, meaning the
                        // whole channel is downloaded.
                        existinfo.Download_AlbumAccount.Clear();
                        existinfo.Download_AlbumId.Clear();
                        existinfo.Download_AlbumPwd.Clear();
                        // Only existinfo is saved on this path. The stored twin's saved album
                        // lists are not changed here.
                        DFSM.ModifyChannelInfo(existinfo);
                    }
                    // Restarts the running or queued download so it takes the changed album list.
                    RegetDownload(downinfo.CHGUID);
                    // Only the first downloaded record with this GUID is handled. After it, the
                    // loop ends.
                    break;
                }

                // For a first-time download with chosen albums, the album list is copied onto the
                // non-downloaded twin, so both entries agree.
                if (!isexist && downinfo.Download_AlbumId != null && downinfo.Download_AlbumId.Count > 0)
                {
                    foreach (ChannelInfo sourceinfo in downcollection)
                    {
                        if (sourceinfo.CHGUID == downinfo.CHGUID && !sourceinfo.Downloaded)
                        {
                            CopyDownloadAlbums(sourceinfo, downinfo);
                            // For a first download with chosen albums, the stored twin is saved
                            // with the request's albums before the new downloaded record is added
                            // below.
                            DFSM.ModifyChannelInfo(sourceinfo);
                            break;
                        }
                    }
                }
                // A new downloaded record is added with Id allchannelinfo.Count + 1 and Downloaded
                // true. An existing one was already updated inside the loop.
                if (!isexist)
                {
                    DFSM.SetChannelInfo(downinfo);
                }
                // Reloads so allchannelinfo includes the entry just saved.
                DFSM.GetAllChannelInfo(ref allchannelinfo);
                // Takes off any older queue entry for this GUID, so the channel is queued only
                // once.
                if (DownloadList.SearchIndexbyChannelGUID(downinfo.CHGUID) != -1)
                {
                    // The index is searched again to get the value passed to RemoveAt. The entry
                    // is then re-added at the end of the queue.
                    DownloadList.RemoveAt(DownloadList.SearchIndexbyChannelGUID(downinfo.CHGUID));
                }
                // Albums that were still waiting are carried into the new queue entry.
                if (waitinfo.Download_AlbumAccount.Count > 0)
                {
                    // waitinfo received the request's albums near the top, so copying it onto
                    // downinfo queues the old waiting albums plus the new ones. Example: waiting
                    // {a, b} and request {c} give {a, b, c}. When the request named no albums and
                    // an entry was waiting, waitinfo was cleared, so downinfo keeps an empty list,
                    // meaning the whole channel.
                    CopyDownloadAlbums(downinfo, waitinfo);
                }
                // The entry is appended at the end of DownloadList, so a channel that is added
                // again moves behind the others in the queue.
                DownloadList.Add(downinfo);
                // Restarts the timer that was stopped at the start of this branch, unless
                // something else has already started it.
                if (!DownloadTimer.Enabled)
                {
                    DownloadTimer.Start();
                }
            }
            else if ((int)cmd == UIActionMsg.MSG_DOWNLOAD_CHANNEL)
            {
                // target must be a ChannelInfo here as well. The GUID is read before any clone is
                // taken.
                string downguid = (target as ChannelInfo).CHGUID;
                // A channel that was cancelled is switched to Reget, so a new download request is
                // not ignored.
                if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(downguid)
                    && (ThreadStatus)DownloadThreadStatus[downguid] == ThreadStatus.Cancel)
                {
                    DownloadThreadStatus[downguid] = ThreadStatus.Reget;
                }
                ChannelInfo downchannel = (target as ChannelInfo).Clone();
                // albumsource keeps the request's album lists, because downchannel is replaced by
                // the stored twin in the loop below and would otherwise lose them.
                ChannelInfo albumsource = downchannel.Clone();
                bool isfound = false;
                // waitchannel stays a fresh ChannelInfo when the channel is not queued, so the
                // album Count checks below are false and nothing is merged.
                ChannelInfo waitchannel = new ChannelInfo();
                if (DownloadList.SearchIndexbyChannelGUID(downchannel.CHGUID) != -1)
                {
                    waitchannel = DownloadList[DownloadList.SearchIndexbyChannelGUID(downchannel.CHGUID)].Clone();
                }
                // The download is built from the non-downloaded channel. It keeps that channel's
                // name and takes the album lists of the request.
                for (int j = 0; j < allchannelinfo.Count; j++)
                {
                    if (!allchannelinfo[j].Downloaded && allchannelinfo[j].CHGUID == downchannel.CHGUID)
                    {
                        string channelname = allchannelinfo[j].Name;
                        downchannel = allchannelinfo[j].Clone();
                        downchannel.Name = channelname;
                        // The three album lists are assigned, not copied element by element, so
                        // downchannel holds the same list objects as albumsource.
                        downchannel.Download_AlbumAccount = albumsource.Download_AlbumAccount;
                        downchannel.Download_AlbumId = albumsource.Download_AlbumId;
                        downchannel.Download_AlbumPwd = albumsource.Download_AlbumPwd;
                        // The queued record is marked as downloaded, even though it was built from
                        // the stored twin.
                        downchannel.Downloaded = true;
                        isfound = true;
                        break;
                    }
                }
                // With no source channel there is nothing to download. The UI is told, and the
                // command ends here.
                if (!isfound)
                {
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_DOWNLOAD_NOT_EXIST, downchannel, DFWinMsg.FROM_UI, null, null, null);
                    return result;
                }
                // ischange stays false when nothing is waiting or when the waiting entry holds no
                // chosen albums.
                bool ischange = false;
                // Merges into the waiting entry only when it holds chosen albums.
                if (waitchannel.Download_AlbumId.Count > 0)
                {
                    // waitchannel is the destination here. It gains each album of the request that
                    // it lacked, and ischange is true when at least one was added.
                    ischange = AddMissingDownloadAlbums(waitchannel, downchannel);
                }
                // When the album set grew, the download restarts with the merged list and the old
                // queue entry is removed.
                if (ischange)
                {
                    // downchannel takes the merged list. Example: a waiting entry with {a} and a
                    // request for {b} queue {a, b}.
                    CopyDownloadAlbums(downchannel, waitchannel);
                    // RegetDownload takes a waiting entry that is not running off the queue. When
                    // the channel is running, that call leaves its queue entry in place, and the
                    // removal below takes it off.
                    RegetDownload(downchannel.CHGUID);
                    if (DownloadList.SearchIndexbyChannelGUID(downchannel.CHGUID) != -1)
                    {
                        DownloadList.RemoveAt(DownloadList.SearchIndexbyChannelGUID(downchannel.CHGUID));
                    }
                }
                // The entry is already waiting and nothing new was added, so it is not queued
                // twice.
                if (!ischange && waitchannel.Download_AlbumId.Count > 0)
                {
                    return result;
                }
                // The queue change is bracketed by Stop and Start, as in the add-download branch,
                // so no tick reads DownloadList while it changes.
                DownloadTimer.Stop();
                // A waiting entry that has no chosen albums does not stop this Add. Only a waiting
                // entry with albums and no new ones ends the case above.
                DownloadList.Add(downchannel);
                if (!DownloadTimer.Enabled)
                {
                    DownloadTimer.Start();
                }
            }
            else if ((int)cmd == UIActionMsg.MSG_DOWNLOAD_ALL)
            {
                // Writes a separator line to the console as a trace. It has no effect on the
                // queues.
                Console.WriteLine("###############################");
                if (!DownloadTimer.Enabled)
                {
                    DownloadTimer.Start();
                }
                // Queues every downloaded channel that is not already running, suspended with a
                // started thread, resuming or waiting.
                for (int j = 0; j < allchannelinfo.Count; j++)
                {
                    ChannelInfo allinfo = allchannelinfo[j].Clone();
                    // Only downloaded records start a queue entry. Stored records are skipped, and
                    // each downloaded one is rebuilt from its stored twin below.
                    if (!allinfo.Downloaded)
                    {
                        continue;
                    }
                    // Cancelled channels are switched to Reget so they can be queued again.
                    if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(allinfo.CHGUID)
                        && (ThreadStatus)DownloadThreadStatus[allinfo.CHGUID] == ThreadStatus.Cancel)
                    {
                        DownloadThreadStatus[allinfo.CHGUID] = ThreadStatus.Reget;
                    }
                    bool isfound = false;
                    // The non-downloaded twin is the source of the download settings.
                    for (int k = 0; k < allchannelinfo.Count; k++)
                    {
                        if (!allchannelinfo[k].Downloaded && allchannelinfo[k].CHGUID == allinfo.CHGUID)
                        {
                            // allinfo is replaced by the stored twin and then flagged Downloaded,
                            // so the queued entry carries the twin's album selection rather than
                            // the downloaded record's.
                            allinfo = allchannelinfo[k].Clone();
                            allinfo.Downloaded = true;
                            isfound = true;
                            break;
                        }
                    }
                    // A downloaded record without a stored twin is not queued. Instead, a
                    // not-exist message goes through SendMsgExToDFTM, and the loop moves on to the
                    // next record.
                    if (!isfound)
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_DOWNLOAD_NOT_EXIST, allinfo, DFWinMsg.FROM_UI, null, null, null);
                    }
                    else if (!DownloadHash.ContainsKey(allinfo.CHGUID))
                    {
                        // Only suspend entries with a null value (queued, never started) are
                        // dropped and queued again. Started, suspended downloads are left for
                        // resume.
                        if (!SuspendDownloadList.ContainsKey(allinfo.CHGUID) || SuspendDownloadList[allinfo.CHGUID] == null)
                        {
                            if (SuspendDownloadList.ContainsKey(allinfo.CHGUID))
                            {
                                SuspendDownloadList.Remove(allinfo.CHGUID);
                            }
                            // The channel is queued only when it is neither waiting in
                            // ResumeDownloadList nor already in DownloadList, so one pass never
                            // queues a channel twice.
                            if (ResumeDownloadList.SearchIndexbyChannelGUID(allinfo.CHGUID) == -1
                                && DownloadList.SearchIndexbyChannelGUID(allinfo.CHGUID) == -1)
                            {
                                DownloadList.Add(allinfo);
                            }
                        }
                    }
                }
                // The timer was started before the loop as well. This second check starts it if it
                // stopped during the loop.
                if (!DownloadTimer.Enabled)
                {
                    DownloadTimer.Start();
                }
            }
            else if ((int)cmd == UIActionMsg.MSG_PAUSE_DOWNLOAD)
            {
                // target must be a ChannelInfo. Only its GUID is used below.
                ChannelInfo pauseinfo = (target as ChannelInfo).Clone();
                // Only a channel waiting in DownloadList can be paused here. Others are ignored.
                if (DownloadList.SearchIndexbyChannelGUID(pauseinfo.CHGUID) == -1)
                {
                    return result;
                }
                // SetDownloadThreadStatus adds or overwrites the entry, so a channel paused twice
                // keeps one Pause status.
                SetDownloadThreadStatus(pauseinfo.CHGUID, ThreadStatus.Pause);
                DownloadTimer.Stop();
                // A null value marks a suspend without a started thread.
                if (!SuspendDownloadList.ContainsKey(pauseinfo.CHGUID))
                {
                    SuspendDownloadList.Add(pauseinfo.CHGUID, null);
                }
                // Any pending resume entry for the same channel is taken off ResumeDownloadList,
                // so the pause is not undone by that entry.
                if (ResumeDownloadList.SearchIndexbyChannelGUID(pauseinfo.CHGUID) != -1)
                {
                    ResumeDownloadList.RemoveAt(ResumeDownloadList.SearchIndexbyChannelGUID(pauseinfo.CHGUID));
                }
                if (!DownloadTimer.Enabled)
                {
                    DownloadTimer.Start();
                }
            }
            else if ((int)cmd == UIActionMsg.MSG_CANCEL_DOWNLOAD)
            {
                // target must be a ChannelInfo. The three checks below are independent, and any of
                // them can mark the channel Cancel.
                ChannelInfo cancelinfo = (target as ChannelInfo).Clone();
                // A running download is cancelled through its thread status.
                if (DownloadHash.ContainsKey(cancelinfo.CHGUID))
                {
                    // Each check below stops the timer before it changes state. The timer is
                    // restarted once at the end of the branch.
                    DownloadTimer.Stop();
                    SetDownloadThreadStatus(cancelinfo.CHGUID, ThreadStatus.Cancel);
                }
                // A suspended download that had started is cancelled and taken off the suspend
                // list. A queued-only one is just taken off the list.
                if (SuspendDownloadList.ContainsKey(cancelinfo.CHGUID) && SuspendDownloadList[cancelinfo.CHGUID] != null)
                {
                    DownloadTimer.Stop();
                    SetDownloadThreadStatus(cancelinfo.CHGUID, ThreadStatus.Cancel);
                    SuspendDownloadList.Remove(cancelinfo.CHGUID);
                }
                else if (SuspendDownloadList.ContainsKey(cancelinfo.CHGUID))
                {
                    // An entry with a null value was only queued, so it is taken off the suspend
                    // list without setting a status.
                    SuspendDownloadList.Remove(cancelinfo.CHGUID);
                }
                // A channel that is queued but not running is also marked Cancel.
                if (DownloadList.SearchIndexbyChannelGUID(cancelinfo.CHGUID) != -1 && !DownloadHash.ContainsKey(cancelinfo.CHGUID))
                {
                    DownloadTimer.Stop();
                    SetDownloadThreadStatus(cancelinfo.CHGUID, ThreadStatus.Cancel);
                }
                // Restarts the timer that any of the checks above may have stopped.
                if (!DownloadTimer.Enabled)
                {
                    DownloadTimer.Start();
                }
            }
            else if ((int)cmd == UIActionMsg.MSG_RESUME_DOWNLOAD)
            {
                // target must be a ChannelInfo. The GUID keys every lookup in this branch.
                string resumeguid = (target as ChannelInfo).CHGUID;
                // A resumed channel has a suspend entry, so the timer tick can find it.
                if (!SuspendDownloadList.ContainsKey(resumeguid))
                {
                    SuspendDownloadList.Add(resumeguid, null);
                }
                // The timer stays stopped while ResumeDownloadList changes.
                DownloadTimer.Stop();
                // The resume entry is a clone of the request, appended at the end of
                // ResumeDownloadList.
                ResumeDownloadList.Add((target as ChannelInfo).Clone());
                // A download that is still running only has its status switched back to Normal. It
                // returns early and leaves the timer stopped.
                if (DownloadHash.ContainsKey(resumeguid) && DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(resumeguid))
                {
                    DownloadThreadStatus[resumeguid] = ThreadStatus.Normal;
                    return result;
                }
                // When the download is not running, the timer is started, so its tick can pick the
                // resume entry up.
                if (!DownloadTimer.Enabled)
                {
                    DownloadTimer.Start();
                }
            }
            #endregion // 下載管理

            // The window size is kept before reloading the settings, because the stored settings
            // do not hold the live size. Several cases put it back after GetGeneralSetting.
            System.Windows.Size general_size = general.Size;
            // The switch runs for every command, including the download commands already handled
            // by the if-chain above.
            switch ((int)cmd)
            {
                // Start-up sequence. It sets the timers from the settings, rebuilds the downloaded
                // records from channels.xml, clears stale album selections, picks the first
                // channel, and then starts the download and album-list timers and notifies the
                // task manager.
                case UIActionMsg.MGS_INITDATA:
                    // The stored size is reset to 600x360 at start-up, and saved only if it
                    // differs.
                    System.Windows.Size temp = new System.Windows.Size(600, 360);
                    if (general.Size != temp)
                    {
                        general.Size = temp;
                        DFSM.SetGeneralSetting(general);
                    }
                    // With ChannelRepeat on, RepeatChannel is false and the interval decides how
                    // ChannelTimer is set. With it off, RepeatChannel is true and ChannelTimer is
                    // parked at 10 ms and stopped.
                    if (general.ChannelRepeat == true)
                    {
                        RepeatChannel = false;
                        // ChannelInterval is in minutes and the timer works in milliseconds: 5
                        // minutes is 300000 ms.
                        if (general.ChannelInterval * 60000 != ChannelTimer.Interval && general.ChannelInterval > 0)
                        {
                            // ChannelTimer is stopped here and ChangeChannel cleared. This case
                            // never starts ChannelTimer again.
                            ChannelTimer.Stop();
                            ChannelTimer.Interval = general.ChannelInterval * 60000;
                            ChangeChannel = false;
                        }
                        else if (general.ChannelInterval == 0)
                        {
                            // An interval of 0 means the channel never changes automatically. The
                            // timer is set to 10 ms and stopped.
                            ChannelTimer.Interval = 10;
                            ChannelTimer.Stop();
                            ChangeChannel = false;
                        }
                    }
                    else
                    {
                        ChannelTimer.Interval = 10;
                        ChannelTimer.Stop();
                        ChangeChannel = false;
                        RepeatChannel = true;
                    }


                    // The first load reads every record, so the downloaded ones can be listed for
                    // deletion.
                    DFSM.GetAllChannelInfo(ref allchannelinfo);

                    //刪除並且同步ChannelInfo沒有用的資料.

                    List<SimplifyChannelInfo> deldes = new List<SimplifyChannelInfo>();
                    // At start-up every downloaded entry is deleted from the settings. It is then
                    // rebuilt from channels.xml below, so the XML file on disk is the single
                    // source for downloaded channels.
                    foreach (ChannelInfo ci in allchannelinfo)
                    {
                        if (ci.Downloaded)
                        {
                            // Only the GUID and the Downloaded flag are needed to identify a
                            // record for deletion.
                            SimplifyChannelInfo data = new SimplifyChannelInfo();
                            data.CHGUID = ci.CHGUID;
                            data.Downloaded = ci.Downloaded;
                            deldes.Add(data);
                        }
                    }
                    // One DeleteChannelInfo call removes all the listed downloaded records
                    // together.
                    DFSM.DeleteChannelInfo(deldes);

                    // The reload happens before the XML is read, so the count used for new ids
                    // below no longer includes the deleted records.
                    DFSM.GetAllChannelInfo(ref allchannelinfo);

                    // 讀取之前的xml文件并且同步.
                    DigitalFrame.XMLModule.DFXMLModule.Instance.ChannelFileName = general.DownloadPath + "channels.xml";
                    // DownloadPath is joined to the file name with no separator, so it must
                    // already end with a path separator for the file to sit inside that folder.
                    FileInfo fi = new FileInfo(DigitalFrame.XMLModule.DFXMLModule.Instance.ChannelFileName);

                    // xml stays empty when the file is missing, and no downloaded records are then
                    // rebuilt.
                    List<DigitalFrame.XMLModule.XMLChannelInfo> xml = new List<DigitalFrame.XMLModule.XMLChannelInfo>();
                    if (fi.Exists)
                    {
                        // An unreadable channels.xml is treated as empty, so start-up still goes
                        // ahead.
                        try
                        {
                            xml = DigitalFrame.XMLModule.DFXMLModule.Instance.GetChannelCollection();
                        }
                        catch (Exception)
                        {

                        }
                    }


                    // chcount goes up only when an entry is kept, so the ids stay consecutive even
                    // when some XML entries are skipped. Example: 10 records and three valid
                    // entries give ids 11, 12 and 13.
                    int chcount = allchannelinfo.Count;
                    List<ChannelInfo> cis = new List<ChannelInfo>();
                    foreach (DigitalFrame.XMLModule.XMLChannelInfo xci in xml)
                    {
                        // A new ChannelInfo is made for each XML entry. Entries without an id are
                        // never added to cis, so their id is dropped with them.
                        ChannelInfo ci = new ChannelInfo();
                        // New downloaded entries take ids after the current count, one by one.
                        ci.Id = chcount + 1;

                        // Entries with an empty id are skipped, so they get no id.
                        if ((xci.id != null) && (xci.id != ""))
                        {

                            // GUIDs are trimmed and lower-cased, so they match the folder names
                            // and the stored channels.
                            ci.CHGUID = xci.id.Trim().ToLower();
                            ci.Name = xci.name;
                            ci.Description = xci.description;
                            ci.Downloaded = true;
                            ci.Resource = 0;
                            // Every rebuilt record gets the fixed source text "Local HD" and
                            // Resource 0, whatever the XML holds.
                            ci.Source = "Local HD";
                            // pluginguid is trimmed with no null check, so every entry that has an
                            // id must also carry a plugin GUID, or Trim throws.
                            ci.PluginGUID = xci.pluginguid.Trim();

                            if (xci.modenumber != null && xci.modenumber != "")
                            {
                                // The trimmed value is written back into the XML object before it
                                // is parsed.
                                xci.modenumber = xci.modenumber.Trim();
                                int number = 0;
                                // A mode number that is missing or not a number becomes 0.
                                if (int.TryParse(xci.modenumber, out number))
                                {
                                    ci.ModeNumber = number;
                                }
                                else
                                {
                                    ci.ModeNumber = 0;
                                }
                            }
                            else
                            {
                                ci.ModeNumber = 0;
                            }

                            // The photo count is taken from the files in the channel's folder, not
                            // from the XML.
                            ci.TotalPhotoCount = DFGeneralFunction.SearchFile(general.DownloadPath + ci.CHGUID).Count;

                            // The album selection comes from the non-downloaded twin.
                            foreach (ChannelInfo ch in allchannelinfo)
                            {
                                if (ch.CHGUID == ci.CHGUID && !ch.Downloaded)
                                {
                                    // Each list gets the stored twin's entries. ToArray gives
                                    // AddRange a separate array to copy from.
                                    ci.Download_AlbumAccount.AddRange(ch.Download_AlbumAccount.ToArray());
                                    ci.Download_AlbumId.AddRange(ch.Download_AlbumId.ToArray());
                                    ci.Download_AlbumPwd.AddRange(ch.Download_AlbumPwd.ToArray());
                                    break;
                                }
                            }
                            // The record is kept only after all of its fields are filled in.
                            cis.Add(ci);
                            chcount++;


                        }
                    }
                    // All rebuilt records are saved in one call after the loop.
                    DFSM.SetChannelInfo(cis);



                    // Reloaded, so allchannelinfo holds both the stored records and the rebuilt
                    // downloaded ones for the clean-up below.
                    DFSM.GetAllChannelInfo(ref allchannelinfo);

                    if (allchannelinfo.Count > 0)
                    {
                        List<ChannelInfo> clearedChannels = new List<ChannelInfo>();
                        foreach (ChannelInfo ci in allchannelinfo)
                        {
                            // Clears the album selections of non-downloaded channels that have no
                            // downloaded twin left, so no stale selection stays behind.
                            if (ci.Download_AlbumId != null && ci.Download_AlbumId.Count > 0 && ci.Downloaded == false)
                            {
                                bool ishave = false;
                                foreach (ChannelInfo iss in allchannelinfo)
                                {
                                    if (iss.CHGUID == ci.CHGUID && iss.Downloaded == true)
                                    {
                                        ishave = true;
                                        break;
                                    }
                                }
                                if (ishave == false)
                                {
                                    ci.Download_AlbumAccount.Clear();
                                    ci.Download_AlbumId.Clear();
                                    ci.Download_AlbumPwd.Clear();
                                    // Cleared records are collected and saved in one
                                    // ModifyChannelInfo call after the loop, instead of one save
                                    // per record.
                                    clearedChannels.Add(ci);
                                }
                            }
                        }
                        if (clearedChannels.Count > 0)
                        {
                            DFSM.ModifyChannelInfo(clearedChannels);
                        }
                    }

                    // Picks the channel to play first, from the playlist in use.
                    channel = DFSM.FindChannelForPlay();

                    #region 插入模式數值解決順序不正確問題

                    // The show-mode flag 64 is set through the WPF dispatcher from a background
                    // thread. BeginInvoke queues it, so it runs after the current work on the UI
                    // thread.
                    System.Windows.Threading.DispatcherTimer initmsg = new System.Windows.Threading.DispatcherTimer();
                    // The thread only queues SetShowModeDispacher on the dispatcher of a
                    // DispatcherTimer made on the thread running this case. The thread does no
                    // other work.
                    Thread SetLayoutTimer = new Thread((object o) =>
                    {
                        initmsg.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Normal,
                           (ParamUIAction)(SetShowModeDispacher), o);
                    });
                    // The hashtable handed to the thread holds one entry, SHOW_READING mapped to
                    // 0, and becomes the argument of SetShowModeDispacher.
                    Hashtable ht = new Hashtable();
                    ht.Add(ShowInfoStatus.SHOW_READING, 0);
                    SetLayoutTimer.IsBackground = true;
                    // Start(ht) passes ht to the lambda as o. IsBackground is set first, so the
                    // thread does not keep the process alive.
                    SetLayoutTimer.Start(ht);
                    #endregion // 插入模式數值解決順序不正確問題

                    // Playback starts out in the paused state.
                    ShowMode = ShowMode | ShowInfoStatus.SHOW_PAUSE_PROGRESSBAR;



                    #region 多图显示方式
                    // FindPluginInuse runs after channel has been chosen above.
                    FindPluginInuse();
                    #endregion // 多图显示方式


                    // ImageInterval is in seconds. With a transition, its length is added: 2 + 5
                    // gives 7000 ms.
                    MainTimer.Interval = 1000 * general.ImageInterval;
                    if (DigitalFrame.ImageModule.ImageModule.Instance.TransitionEffect != TransitionEffect.NONE)
                        MainTimer.Interval = ((int)DigitalFrame.ImageModule.ImageModule.Instance.TransitionDuration + general.ImageInterval) * 1000;
                    // With a positive ChannelInterval, this overwrites the 10 ms value, even when
                    // ChannelRepeat is off. Example: 3 minutes give 180000 ms.
                    if (general.ChannelInterval > 0)
                        ChannelTimer.Interval = 60000 * general.ChannelInterval;
                    // ResendTimer is given 1500 ms here. The album-change case starts it while a
                    // photo list is still loading.
                    ResendTimer.Interval = 1500;

                    // If a channel is found, it is announced and the first photo is requested.
                    // Without one, the empty-state handling runs.
                    if (channel != null)
                    {
                        // PreShowMode starts from the saved layout before CheckLayoutMode runs.
                        PreShowMode = general.ShowMode;
                        this.CheckLayoutMode();
                        // An album id set while no channel was playing is applied now.
                        if (_SpecifyAlbumId != null && _SpecifyAlbumId != string.Empty)
                        {
                            channel.CurrentAlbumId = _SpecifyAlbumId;
                        }
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        // The get-photo request is posted to the parent window, not sent, so it is
                        // handled after this call returns.
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_SEND_SHOW_GET_PHOTO, 0, 0);


                    }
                    else
                    {
                        // CheckChannelStatus handles start-up when FindChannelForPlay returns
                        // null.
                        CheckChannelStatus();
                    }

                    // The download and album-list timers start only after the channel data is in
                    // place.
                    DownloadTimer.Interval = 500;
                    DownloadTimer.Start();
                    GetAlbumListTimer.Interval = 300;
                    GetAlbumListTimer.Start();
                    // Known devices are sent to the task manager only when there are any.
                    if (general.ProvenceID != null && general.ProvenceID.Count != 0)
                    {
                        // ProvenceID is the list of known devices. Each entry is a Hashtable with
                        // Type, GUID and Name keys, as the device cases below read and write them.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SET_PRO_INFO, general.ProvenceID, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                    }
                    // Together with SHOW_PAUSE_PROGRESSBAR set above, this stop leaves the frame
                    // paused after start-up.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    // The settings go to the task manager with param1 "1", the same value that is
                    // sent after a settings change made by the task manager.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_GENERAL_SETTING, general, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, "1", null);
                    // RescuePhotoTimer is the last timer started in start-up.
                    RescuePhotoTimer.Start();
                    break;

                case UIActionMsg.MSG_GET_CHANNEL_LIST:
                    // simplechannel is refreshed from the store before each reply, so the extra
                    // entry added below is built on fresh data.
                    DFSM.GetAllSimplifyChannelInfo(ref simplechannel);
                    // cinfo is the playing channel, which may be null.
                    ChannelInfo cinfo = channel;

                    // A target of null or "0" asks for all channels. Any other value is a playlist
                    // id.
                    if (target == null || (String)target == "0")
                    {
                        // For the task manager, the playing downloaded channel is added as an
                        // extra entry whose GUID carries the "DORMETRODownloadedChannel" prefix.
                        if ((int)from == DFWinMsg.DFTaskMgr && cinfo != null && cinfo.Downloaded)
                        {
                            SimplifyChannelInfo cd = new SimplifyChannelInfo();
                            cd.Id = cinfo.Id;
                            cd.Name = "My Gallery on EyeStage";
                            cd.CHGUID = "DORMETRODownloadedChannel" + cinfo.CHGUID;
                            simplechannel.Add(cd);
                        }
                        SimplifyChannelInfoCollection Sici = new SimplifyChannelInfoCollection();
                        // All channels are sent, stored and downloaded records alike, with the
                        // caller's routing values passed back unchanged.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_CHANNEL_LIST, simplechannel, from, to, param1, param2);
                    }
                    else
                    {

                        DFSM.GetGeneralSetting(ref general);
                        general.Size = general_size;
                        // For an unknown playlist id, an empty list is sent, so the caller still
                        // gets a reply.
                        int playlistindex = general.PlaylistCollection.SearchPlaylistIndexbyID((String)target);
                        if (playlistindex == -1)
                        {
                            simplechannel.Clear();
                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_CHANNEL_LIST, simplechannel, from, to, param1, param2);
                            return DFResult.DFR_CC_OK;
                        }
                        SimplifyChannelInfoCollection SCI = new SimplifyChannelInfoCollection();
                        // Keeps the playlist's own order and lists only the non-downloaded
                        // entries.
                        foreach (string Cid in general.PlaylistCollection[playlistindex].Channel_Ids)
                        {
                            foreach (SimplifyChannelInfo sci in simplechannel)
                            {
                                // Each playlist id adds at most one entry, the first stored record
                                // with that GUID.
                                if (Cid == sci.CHGUID && sci.Downloaded == false)
                                {
                                    SCI.Add(sci);
                                    break;
                                }
                            }
                        }
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_CHANNEL_LIST, SCI, from, to, param1, param2);

                    }

                    break;

                case UIActionMsg.MSG_CHANGE_CHECKED_ALBUM:
                    // allChannels holds channel Ids, which are ints, not GUIDs. The playing
                    // channel is checked against it by Id below.
                    List<int> allChannels = new List<int>();
                    PlaylistInfo playlist = new PlaylistInfo();
                    // The hashtable is expected to hold one entry. If it holds more, the last
                    // entry read wins.
                    foreach (DictionaryEntry DE in (Hashtable)target)
                    {
                        playlist = (PlaylistInfo)DE.Key;
                        allChannels = (List<int>)DE.Value;
                    }

                    // SetAllChannelInUse applies the new selection to the playlist before the
                    // playing channel is checked against it.
                    DFSM.SetAllChannelInUse(allChannels, playlist);
                    //不需要找新的頻道進來,EDIT PLAYLIST情況下,建議下一頻道
                    if (channel != null)
                    {
                        // A new channel is only requested when the playing one dropped out of the
                        // selection.
                        if (!allChannels.Contains(channel.Id))
                        {
                            // MSG_INIT_CHANNEL is posted to the parent window, which starts
                            // channel setup again.
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_INIT_CHANNEL, 0, 0);
                        }
                    }
                    else
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_INIT_CHANNEL, 0, 0);
                    }

                    break;

                case UIActionMsg.MSG_GET_GENERAL_SETTING:

                    // The settings are read fresh from the store and the live size is put back
                    // before they are sent with the caller's routing.
                    DFSM.GetGeneralSetting(ref general);
                    general.Size = general_size;
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_GENERAL_SETTING, general, from, to, param1, param2);

                    break;

                case UIActionMsg.MSG_CHANGE_GENERAL_SETTING:
                    // From the task manager the target is a Hashtable of string values. From the
                    // settings UI it is a GeneralSetting object, which is forwarded and handled
                    // below.
                    if ((int)from == DFWinMsg.DFTaskMgr)//由main发给set者
                    {
                        // The update starts from the stored settings. Each key that is present in
                        // the hashtable with a non-empty value overrides one field, and missing
                        // keys leave their fields as stored.
                        DFSM.GetGeneralSetting(ref general);
                        general.Size = general_size;
                        // ChannelsRepeat "0" turns repeat on and "1" turns it off. Other values
                        // leave it as it is.
                        if ((target as Hashtable)["ChannelsRepeat"] != null && (target as Hashtable)["ChannelsRepeat"] as string != string.Empty)
                        {
                            string ChannelsRepeat = (string)(target as Hashtable)["ChannelsRepeat"];
                            if (ChannelsRepeat == "0")
                            {
                                general.ChannelRepeat = true;
                            }
                            else if (ChannelsRepeat == "1")
                            {
                                general.ChannelRepeat = false;
                            }
                        }
                        if ((target as Hashtable)["ZoomStatus"] != null && (target as Hashtable)["ZoomStatus"] as string != string.Empty)
                        {
                            string ZoomStatus = (string)(target as Hashtable)["ZoomStatus"];

                            // ZoomStatus "0" means fill, "1" means smart resize and "2" means
                            // neither.
                            if (ZoomStatus == "2")
                            {
                                general.ZoomFillin = false;
                                general.SmartResize = false;
                            }
                            else if (ZoomStatus == "1")
                            {
                                general.ZoomFillin = false;
                                general.SmartResize = true;
                            }
                            else if (ZoomStatus == "0")
                            {
                                general.ZoomFillin = true;
                                general.SmartResize = false;
                            }
                            // ZoomStatus is stored as given. A value other than "0", "1" or "2"
                            // leaves the zoom flags as they were stored.
                            general.ZoomStatus = ZoomStatus;
                        }
                        if ((target as Hashtable)["PlayInterval"] != null && (target as Hashtable)["PlayInterval"] as string != string.Empty)
                        {
                            string PlayInterval = (string)(target as Hashtable)["PlayInterval"];
                            int playinterval = 5;
                            // If parsing fails, TryParse sets the value to 0, not 5, and 0 is
                            // stored.
                            Int32.TryParse(PlayInterval.Trim(), out playinterval);
                            general.ImageInterval = playinterval;
                        }
                        if ((target as Hashtable)["ShowDateInformation"] != null && (target as Hashtable)["ShowDateInformation"] as string != string.Empty)
                        {
                            string ShowDateInformation = (string)(target as Hashtable)["ShowDateInformation"];
                            // ShowDateInformation "0" shows the date. Any other value hides it.
                            if (ShowDateInformation == "0")
                            {
                                general.ShowDateTime = true;
                            }
                            else
                            {
                                general.ShowDateTime = false;
                            }
                        }
                        if ((target as Hashtable)["DateFormat"] != null && (target as Hashtable)["DateFormat"] as string != string.Empty)
                        {

                            // Date and time formats are copied as strings, with no check of their
                            // content.
                            general.DateFormat = (string)(target as Hashtable)["DateFormat"];
                        }
                        if ((target as Hashtable)["TimeFormat"] != null && (target as Hashtable)["TimeFormat"] as string != string.Empty)
                        {
                            general.TimeFormat = (string)(target as Hashtable)["TimeFormat"];
                        }

                        if ((target as Hashtable)["ShowMode"] != null && (target as Hashtable)["ShowMode"] as string != string.Empty)
                        {
                            // Values other than "0" to "3" leave general.ShowMode and PreShowMode
                            // unchanged, but CheckLayoutMode and the layout comparison below still
                            // run.
                            string showmodevalue = (string)(target as Hashtable)["ShowMode"];

                            // Mode1
                            if (showmodevalue == "0")
                            {
                                // general.ShowMode and PreShowMode both take the chosen layout
                                // flag in one chained assignment.
                                general.ShowMode = PreShowMode = ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL;
                            }
                            // Mode2
                            else if (showmodevalue == "1")
                            {
                                general.ShowMode = PreShowMode = ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1;
                            }
                            // Mode3
                            else if (showmodevalue == "2")
                            {
                                general.ShowMode = PreShowMode = ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2;
                            }
                            // Mode4
                            else if (showmodevalue == "3")
                            {
                                general.ShowMode = PreShowMode = ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL;
                            }

                            // CheckLayoutMode runs after PreShowMode is set and before the layout
                            // bits of ShowMode are compared with it.
                            CheckLayoutMode();

                            bool isChangeMode = true;
                            #region 判断是否要切换模式
                            // The current layout bit is cleared only when the chosen mode differs.
                            // isChangeMode false then means a mode change is needed.
                            if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(this.ShowMode))
                            {
                                if (this.PreShowMode != ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL)
                                {
                                    // &= ~flag clears just this layout bit and leaves the play and
                                    // pause bits in ShowMode as they are.
                                    this.ShowMode &= ~ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL;
                                    isChangeMode = false;
                                }
                            }
                            else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(this.ShowMode))
                            {
                                if (this.PreShowMode != ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1)
                                {
                                    this.ShowMode &= ~ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1;
                                    isChangeMode = false;
                                }
                            }
                            else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(this.ShowMode))
                            {
                                if (this.PreShowMode != ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2)
                                {
                                    this.ShowMode &= ~ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2;
                                    isChangeMode = false;
                                }
                            }
                            else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(this.ShowMode))
                            {
                                if (this.PreShowMode != ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL)
                                {
                                    this.ShowMode &= ~ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL;
                                    isChangeMode = false;
                                }
                            }


                            // The new layout bit is set only when the playing channel supports it.
                            // With no channel, it is always set.
                            if (channel == null)
                            {
                                // With no channel playing, PreShowMode is ORed in directly,
                                // whatever flag it holds.
                                this.ShowMode |= PreShowMode;
                            }
                            else if (PreShowMode == ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL
                                && ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(this.channel.ImageLayout))
                            {
                                this.ShowMode |= ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL;
                            }
                            else if (PreShowMode == ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1
                                && ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(this.channel.ImageLayout))
                            {
                                this.ShowMode |= ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1;
                            }
                            else if (PreShowMode == ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2
                                && ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(this.channel.ImageLayout))
                            {
                                this.ShowMode |= ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2;
                            }
                            else if (PreShowMode == ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL
                                && ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(this.channel.ImageLayout))
                            {
                                this.ShowMode |= ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL;
                            }

                            #endregion // 判断是否要切换模式
                            // A mode change pauses playback and restarts ChangeModeTimer, which
                            // applies the new layout.
                            if (!isChangeMode)
                            {
                                // MainTimer stops, so no photo advances while the layout changes.
                                MainTimer.Stop();
                                ChangeModeTimer.Stop();
                                if (this.PluginInuse != null)
                                {
                                    // The plugin in use, when there is one, changes its mode
                                    // number before ChangeModeTimer starts.
                                    this.PluginInuse.ChangeModeNumber();
                                }


                                // Stop followed by Start restarts the timer's countdown, so a
                                // pending tick is replaced by a full new interval.
                                ChangeModeTimer.Start();

                            }

                        }

                        // From here on, target is the full GeneralSetting, so the shared code
                        // below works for both senders.
                        target = general;

                        // The updated settings go to the UI first and then to the task manager
                        // with param1 "1".
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_GENERAL_SETTING, (GeneralSetting)target, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_GENERAL_SETTING, general, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, "1", null);

                    }
                    else //由set发给DFTM再由main发回来
                    {
                        // From the settings UI, the GeneralSetting object is forwarded to the task
                        // manager with no param1 and then applied by the shared code below.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_GENERAL_SETTING, (GeneralSetting)target, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                    }
                    // oldgsg holds the stored settings before this change. Each field is compared
                    // with it below to decide which side effects run.
                    GeneralSetting oldgsg = new GeneralSetting();
                    DFSM.GetGeneralSetting(ref oldgsg);
                    // Derives the zoom flags from ZoomStatus, with the same mapping as above.
                    if ((target as GeneralSetting).ZoomStatus != null && (target as GeneralSetting).ZoomStatus != string.Empty)
                    {
                        if ((target as GeneralSetting).ZoomStatus == "2")
                        {
                            (target as GeneralSetting).ZoomFillin = false;
                            (target as GeneralSetting).SmartResize = false;
                        }
                        else if ((target as GeneralSetting).ZoomStatus == "1")
                        {
                            (target as GeneralSetting).ZoomFillin = false;
                            (target as GeneralSetting).SmartResize = true;
                        }
                        else if ((target as GeneralSetting).ZoomStatus == "0")
                        {
                            (target as GeneralSetting).ZoomFillin = true;
                            (target as GeneralSetting).SmartResize = false;
                        }
                    }
                    //加入设置语言:
                    if (oldgsg.Language != general.Language)
                    {
                        // The language test compares with general. On the task-manager path
                        // general already holds the new values; on the settings-UI path it still
                        // holds the previous in-memory settings, which are replaced a few lines
                        // below.
                        DigitalFrame.Properties.Resources.Culture = new System.Globalization.CultureInfo(general.Language);
                    }
                    (target as GeneralSetting).Size = general.Size;
                    // The incoming object is saved and then becomes general itself, so later reads
                    // see exactly what was stored.
                    DFSM.SetGeneralSetting((GeneralSetting)target);
                    general = (GeneralSetting)target;
                    if (oldgsg.Effect != general.Effect)
                    {
                        // A new effect is applied to the image module, and any transition in
                        // progress is finished.
                        DigitalFrame.ImageModule.ImageModule.Instance.TransitionEffect = (TransitionEffect)general.Effect;
                        DigitalFrame.ImageModule.ImageModule.Instance.FinishTransition();
                    }

                    if (oldgsg.ImageInterval != general.ImageInterval)
                    {
                        // An interval of 0 keeps the old timer value. Setting a timer Interval to
                        // 0 would throw.
                        if (general.ImageInterval != 0)
                        {
                            // Example: an ImageInterval of 6 seconds sets MainTimer to 6000 ms.
                            MainTimer.Interval = general.ImageInterval * 1000;
                        }
                    }

                    //在此邏輯下,若改變ChannelRepeat
                    if (general.ChannelRepeat == true)
                    {
                        RepeatChannel = false;
                        // Same ChannelRepeat handling as at start-up, with the addition that the
                        // timer is started again when a photo is shown.
                        if (general.ChannelInterval * 60000 != ChannelTimer.Interval && general.ChannelInterval > 0)
                        {
                            ChannelTimer.Stop();
                            ChannelTimer.Interval = general.ChannelInterval * 60000;
                            ChangeChannel = false;

                            // The channel timer restarts only when playback is on a photo.
                            if (pic_count >= 0)
                            {
                                ChannelTimer.Start();
                            }
                        }
                        else if (general.ChannelInterval == 0)
                        {
                            ChannelTimer.Interval = 10;
                            ChannelTimer.Stop();
                            ChangeChannel = false;
                        }
                    }
                    else
                    {
                        ChannelTimer.Interval = 10;
                        ChannelTimer.Stop();
                        ChangeChannel = false;
                        RepeatChannel = true;
                    }

                    // With a transition, the interval set above is replaced by the transition
                    // duration plus ImageInterval, in seconds, as at start-up.
                    if (DigitalFrame.ImageModule.ImageModule.Instance.TransitionEffect != TransitionEffect.NONE)
                        MainTimer.Interval = ((int)DigitalFrame.ImageModule.ImageModule.Instance.TransitionDuration + general.ImageInterval) * 1000;

                    // A new download path moves the gallery. Otherwise playback resumes if it
                    // should be playing and no photo list is being loaded.
                    if (oldgsg.DownloadPath != general.DownloadPath)
                    {
                        // ChangeMyGalleryLocation handles the moved gallery. Playback is not
                        // resumed on this path.
                        ChangeMyGalleryLocation();
                    }
                    else
                    {
                       
                        if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                        {
                            // While GetPhotoList is alive, MainTimer is left stopped. A null
                            // GetPhotoList counts as finished.
                            if (GetPhotoList == null || !GetPhotoList.IsAlive)
                            {
                                if (!MainTimer.Enabled)
                                {
                                    MainTimer.Start();
                                }
                            }
                        }
                        
                    }

                    // Only a change to something shown on screen, or to how it is drawn, reloads
                    // the photo. Nothing is reloaded when no photo is on screen.
                    if (!(oldgsg.DateFormat != general.DateFormat || oldgsg.TimeFormat != general.TimeFormat || oldgsg.Language != general.Language || oldgsg.AutoRotate != general.AutoRotate || oldgsg.ShowDateTime != general.ShowDateTime || oldgsg.ZoomStatus != general.ZoomStatus) || now_pic_count < 0)
                    {
                        return result;
                    }

                    // Steps back one photo, so the next tick draws the same photo again with the
                    // new settings.
                    if (pic_count >= 0)
                    {
                        now_pic_count = pic_count = pic_count - 1;
                    }

                    MainTimer.Stop();
                    // The redraw happens half a second later.
                    MainTimer.Interval = 500;
                    MainTimer.Start();
                    break;
                case UIActionMsg.MSG_GET_CHANNEL_INFO:

                    ChannelInfo cim = new ChannelInfo();
                    // target must be a SimplifyChannelInfo. cim is filled by DFSM and sent back
                    // with the caller's routing and no params.
                    DFSM.GetChannelInfo(ref cim, (SimplifyChannelInfo)target);
                   
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_CHANNEL_INFO, cim, from, to, null, null);

                    break;
                case UIActionMsg.MSG_SET_CHANNEL_INFO:

                    // A and B hold the two accepted target types for the IsInstanceOfType tests
                    // below.
                    Type A = typeof(ChannelInfo);
                    Type B = typeof(List<ChannelInfo>);

                    // Accepts either one ChannelInfo or a List of them. Other types are ignored.
                    if (target != null && A.IsInstanceOfType(target))
                    {
                        // A single record is cloned before it is stored. A list is stored as
                        // given.
                        DFSM.SetChannelInfo((target as ChannelInfo).Clone());
                        DFSM.GetAllChannelInfo(ref allchannelinfo);
                        // With nothing playing, a newly stored channel starts channel setup
                        // through MSG_INIT_CHANNEL.
                        if (channel == null)
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_INIT_CHANNEL, 0, 0);
                    }
                    else if (target != null && B.IsInstanceOfType(target))
                    {
                        DFSM.SetChannelInfo((target as List<ChannelInfo>));
                        DFSM.GetAllChannelInfo(ref allchannelinfo);
                        if (channel == null)
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_INIT_CHANNEL, 0, 0);
                    }



                    break;
                case UIActionMsg.MSG_MODIFY_CHANNEL_BY_DOWNLOAD:

                    ChannelInfo changedChannel = new ChannelInfo();
                    PlaylistInfo pl = new PlaylistInfo();
                    // A single-entry hashtable whose key is a playlist and whose value is the
                    // changed channel.
                    foreach (DictionaryEntry DE in (Hashtable)target)
                    {
                        pl = (PlaylistInfo)DE.Key;
                        changedChannel = ((ChannelInfo)DE.Value).Clone();
                    }

                    // changedChannel is saved with its own Downloaded value, and then its twin is
                    // saved with the opposite value.
                    DFSM.ModifyChannelInfo(changedChannel);

                    //刪除並且同步到檔案去

                    ChannelInfo changedTwin = new ChannelInfo();
                    // The twin with the other Downloaded value gets the same edit, so both entries
                    // stay in step.
                    changedTwin = changedChannel.Clone();
                    changedTwin.Downloaded = !changedTwin.Downloaded;
                    DFSM.ModifyChannelInfo(changedTwin);
                    DFSM.GetAllChannelInfo(ref allchannelinfo);

                    // channels.xml is rewritten only when the download folder can be used.
                    int folderStatus = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                    // Only DFR_GF_OK rewrites channels.xml. The read-only and other statuses end
                    // the inner switch without any further work.
                    switch (folderStatus)
                    {
                        case DFResult.DFR_GF_OK:
                            DFXMLModule.Instance.ChannelFileName = general.DownloadPath + "channels.xml";
                            List<XMLChannelInfo> XML = new List<XMLChannelInfo>();

                            // chguidlist keeps one XML entry per GUID, even when several
                            // downloaded records share a GUID.
                            List<String> chguidlist = new List<string>();
                            // Writes one XML entry per downloaded GUID. The edited channel takes
                            // its new values, and the others take their plugin's current mode
                            // number when the plugin is loaded.
                            foreach (ChannelInfo ci in allchannelinfo)
                            {
                                if (ci.Downloaded && !chguidlist.Contains(ci.CHGUID))
                                {
                                    chguidlist.Add(ci.CHGUID);
                                    XMLChannelInfo xci = new XMLChannelInfo();
                                    xci.id = ci.CHGUID;
                                    xci.name = ci.Name;
                                    xci.description = ci.Description;
                                    xci.pluginguid = ci.PluginGUID;
                                    if (xci.id == changedChannel.CHGUID)
                                    {
                                        xci.name = changedChannel.Name;
                                        xci.description = changedChannel.Description;
                                        xci.modenumber = changedChannel.ModeNumber.ToString();
                                    }
                                    else if (ci.PluginGUID != null && Plugins.ContainsKey(ci.PluginGUID))
                                    {
                                        // getModeNumber reads the plugin's current mode number,
                                        // which can differ from the stored ModeNumber of the
                                        // record.
                                        xci.modenumber = ((DFPlugin)Plugins[ci.PluginGUID]).getModeNumber().ToString();
                                    }
                                    else
                                    {
                                        // Without a loaded plugin, the stored ModeNumber of the
                                        // record is written.
                                        xci.modenumber = ci.ModeNumber.ToString();
                                    }
                                    XML.Add(xci);
                                }
                            }

                            // The list is handed to the shared DFXMLModule instance. IsCommand and
                            // IsResponse are set false before each write in this file.
                            DFXMLModule.Instance.ChannelInfoList = XML;
                            DFXMLModule.Instance.IsCommand = false;
                            DFXMLModule.Instance.IsResponse = false;
                            // If the write fails, the cause is checked in order: missing drive,
                            // read-only folder, then a folder that cannot be created. Only the
                            // first matching message is sent.
                            try
                            {
                                DFXMLModule.Instance.SetChannelCollection();
                            }
                            catch (Exception)
                            {
                                DirectoryInfo where = new DirectoryInfo(general.DownloadPath);
                                if (!where.Root.Exists)
                                {
                                    this.SendMsgExToDFTM(UIActionMsg.MSG_CARD_NOT_EXIST, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                    // This break leaves only the inner switch on folderStatus, so
                                    // the channel checks after the catch are skipped once an error
                                    // has been reported.
                                    break;
                                }
                                if (where.Exists)
                                {
                                    if (where.Attributes == FileAttributes.ReadOnly)
                                    {
                                        this.SendMsgExToDFTM(UIActionMsg.MSG_CHANNEL_CANNOT_WRITE, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                        break;
                                    }

                                }
                                else
                                {
                                    // For a folder that does not exist, CheckDirectory is called
                                    // again, and its status picks which message is sent.
                                    folderStatus = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                                    if (folderStatus != DFResult.DFR_GF_OK)
                                    {
                                        if (folderStatus == DFResult.DFR_GF_CardNotExist)
                                        {
                                            this.SendMsgExToDFTM(UIActionMsg.MSG_STORAGE_NOT_EXIST, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                        }
                                        else if (folderStatus == DFResult.DFR_GF_ReadOnly)
                                        {
                                            this.SendMsgExToDFTM(UIActionMsg.MSG_CHANNEL_CANNOT_WRITE, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                        }
                                        else
                                        {
                                            this.SendMsgExToDFTM(UIActionMsg.MSG_IS_CPATURE, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                        }
                                        break;
                                    }
                                }

                            }

                            // Reached after a successful write, or after an error for which no
                            // message was sent. A missing channel then starts channel setup.
                            if (channel == null)
                            {
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_INIT_CHANNEL, 0, 0);
                            }

                            // The playing channel takes the edited copy when it is the same entry.
                            if (channel != null && changedChannel != null && changedChannel.CHGUID == this.channel.CHGUID
                                && changedChannel.Downloaded == this.channel.Downloaded)
                            {
                                this.channel = changedChannel.Clone();
                            }
                            break;


                        case DFResult.DFR_GF_ReadOnly:
                            break;
                        default:
                            break;
                    }
                    break;
                case UIActionMsg.MSG_MODIFY_CHANNEL:

                    // target must be a ChannelInfo. A clone is saved as it is, and then a second
                    // clone with Downloaded flipped updates the twin.
                    DFSM.ModifyChannelInfo((target as ChannelInfo).Clone());

                    ChannelInfo editedChannel = (target as ChannelInfo).Clone();
                    ChannelInfo editedTwin = new ChannelInfo(); 
                    editedTwin = editedChannel.Clone();
                    // Saves the same edit to the twin with the other Downloaded value.
                    editedTwin.Downloaded = !editedTwin.Downloaded;
                    DFSM.ModifyChannelInfo(editedTwin);
                    if (this.channel != null)
                    {
                        if (editedChannel.CHGUID == this.channel.CHGUID && editedChannel.Downloaded == this.channel.Downloaded)
                        {
                            // Only the name of the playing channel is updated in memory. Its other
                            // fields keep their old values.
                            this.channel.Name = editedChannel.Name;
                        }
                    }
                    // Playlist order may depend on channel names, so it is sorted again after a
                    // rename.
                    DFSM.SortPlaylistChannelids(editedChannel);
                    DFSM.GetAllChannelInfo(ref allchannelinfo);

                    // Same folder check and channels.xml rewrite as the download-edit case, but
                    // without the channel-setup post or the playing-channel copy afterwards.
                    int downloadPathStatus = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                    switch (downloadPathStatus)
                    {
                        case DFResult.DFR_GF_OK:
                            DFXMLModule.Instance.ChannelFileName = general.DownloadPath + "channels.xml";
                            List<XMLChannelInfo> XML = new List<XMLChannelInfo>();

                            List<String> chguidlist = new List<string>();
                            // Same rewrite of channels.xml as in the download-edit case, with the
                            // edited channel's values taking priority.
                            foreach (ChannelInfo ci in allchannelinfo)
                            {
                                if (ci.Downloaded && !chguidlist.Contains(ci.CHGUID))
                                {
                                    chguidlist.Add(ci.CHGUID);
                                    XMLChannelInfo xci = new XMLChannelInfo();
                                    xci.id = ci.CHGUID;
                                    xci.name = ci.Name;
                                    xci.description = ci.Description;
                                    xci.pluginguid = ci.PluginGUID;
                                    if (xci.id == editedChannel.CHGUID)
                                    {
                                        xci.name = editedChannel.Name;
                                        xci.description = editedChannel.Description;
                                        xci.modenumber = editedChannel.ModeNumber.ToString();
                                    }
                                    else if (ci.PluginGUID != null && Plugins.ContainsKey(ci.PluginGUID))
                                    {
                                        xci.modenumber = ((DFPlugin)Plugins[ci.PluginGUID]).getModeNumber().ToString();
                                    }
                                    else
                                    {
                                        xci.modenumber = ci.ModeNumber.ToString();
                                    }
                                    XML.Add(xci);
                                }
                            }

                            DFXMLModule.Instance.ChannelInfoList = XML;
                            DFXMLModule.Instance.IsCommand = false;
                            DFXMLModule.Instance.IsResponse = false;
                            try
                            {
                                DFXMLModule.Instance.SetChannelCollection();
                            }
                            catch (Exception)
                            {
                                DirectoryInfo where = new DirectoryInfo(general.DownloadPath);
                                if (!where.Root.Exists)
                                {
                                    this.SendMsgExToDFTM(UIActionMsg.MSG_CARD_NOT_EXIST, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                    // As in the download-edit case, this break leaves only the
                                    // inner switch on downloadPathStatus.
                                    break;
                                }
                                if (where.Exists)
                                {
                                    if (where.Attributes == FileAttributes.ReadOnly)
                                    {
                                        this.SendMsgExToDFTM(UIActionMsg.MSG_CHANNEL_CANNOT_WRITE, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                        break;
                                    }

                                }
                                else
                                {
                                    downloadPathStatus = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                                    if (downloadPathStatus != DFResult.DFR_GF_OK)
                                    {
                                        if (downloadPathStatus == DFResult.DFR_GF_CardNotExist)
                                        {
                                            this.SendMsgExToDFTM(UIActionMsg.MSG_STORAGE_NOT_EXIST, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                        }
                                        else if (downloadPathStatus == DFResult.DFR_GF_ReadOnly)
                                        {
                                            this.SendMsgExToDFTM(UIActionMsg.MSG_CHANNEL_CANNOT_WRITE, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                        }
                                        else
                                        {
                                            this.SendMsgExToDFTM(UIActionMsg.MSG_IS_CPATURE, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                        }
                                        break;
                                    }
                                }

                            }

                            break;


                        case DFResult.DFR_GF_ReadOnly:
                            break;
                        default:
                            break;
                    }


                    break;
                case UIActionMsg.MSG_MOVE_CHANNELINFO:
                    // target must be a SimplifyChannelInfoCollection. For each item, OrgId is
                    // matched against the current channel id and Id is the value it moves to.
                    SimplifyChannelInfoCollection sici = (SimplifyChannelInfoCollection)target;
                    foreach (SimplifyChannelInfo si in sici)
                    {
                        // Keeps the playing channel's id in step when entries are moved. With no
                        // playing channel there is nothing to keep in step.
                        if (channel != null && channel.Id == si.OrgId)
                        {
                            channel.Id = si.Id;
                        }
                        // FillChannelInfo runs once per moved item, before DFSM.MoveChannelInfo
                        // stores the whole move.
                        this.FillChannelInfo();
                    }
                    DFSM.MoveChannelInfo((SimplifyChannelInfoCollection)target);



                    break;
                case UIActionMsg.MSG_DELETE_CHANNEL:

                    // target must be a List of SimplifyChannelInfo. An empty list ends the case
                    // with nothing deleted.
                    List<SimplifyChannelInfo> delchannels = (List<SimplifyChannelInfo>)target;
                    if (delchannels.Count <= 0)
                        break;
                    // The first entry decides whether the whole list is deleted as downloaded or
                    // stored channels. All entries must share the same Downloaded value.
                    bool x = delchannels[0].Downloaded;//獲得該專輯是否爲下載.

                    ChannelInfoCollection channelinfocollection = new ChannelInfoCollection();
                    // channelinfocollection is a copy of the list before the delete, used to find
                    // the downloaded records to cancel.
                    allchannelinfo.CopyTo(channelinfocollection);

                    foreach (SimplifyChannelInfo sdic in delchannels)
                    {

                        foreach (ChannelInfo cd in channelinfocollection)
                        {
                            if (cd != null)
                            {
                                // Any downloaded copy being deleted has its download cancelled
                                // first.
                                if (cd.CHGUID == sdic.CHGUID && cd.Downloaded)
                                {
                                    // A cancel is sent for each downloaded record whose GUID is in
                                    // the delete list, whether the list names stored or downloaded
                                    // entries.
                                    this.SendMsgToDFTM(UIActionMsg.MSG_CANCEL_DOWNLOAD, cd);
                                    // _download_index goes down by one per cancelled record and is
                                    // not moved below 0 here.
                                    if (_download_index > 0)
                                    {
                                        _download_index--;
                                    }
                                }
                            }
                        }



                    }

                    if (x == true) //要刪除的是下載項目.                    
                        DFSM.DeleteDownloadChannel((List<SimplifyChannelInfo>)target);
                    else
                        DFSM.DeleteChannelInfo((List<SimplifyChannelInfo>)target);

                    //所有跟要刪除channel相同的，但是不是downloaded的東西，要選下一個
                    if (channel != null)
                    {
                        // The copy taken before the delete is refreshed with the pre-reload list,
                        // so the order of the deleted channels can still be looked up.
                        channelinfocollection.Clear();
                        allchannelinfo.CopyTo(channelinfocollection);

                        DFSM.GetAllChannelInfo(ref allchannelinfo);

                        foreach (SimplifyChannelInfo sdic in delchannels)
                        {
                            if (channel.CHGUID == sdic.CHGUID && sdic.Downloaded == channel.Downloaded)
                            {
                                // If the playing channel was deleted, the next entry after it that
                                // is not deleted and has the same Downloaded value is chosen.
                                // Without one, channel setup starts again.
                                for (int j = 0; j < channelinfocollection.Count; j++)
                                {
                                    // Finds the playing channel's position in the list as it was
                                    // before the delete. The search for a successor starts just
                                    // after it.
                                    if (channelinfocollection[j].CHGUID == channel.CHGUID
                                        && channelinfocollection[j].Downloaded == channel.Downloaded)
                                    {
                                        for (int k = j + 1; k < channelinfocollection.Count; k++)
                                        {
                                            bool isDeleted = false;
                                            foreach (SimplifyChannelInfo sicd in delchannels)
                                            {
                                                if (sicd.CHGUID == channelinfocollection[k].CHGUID && sicd.Downloaded == channelinfocollection[k].Downloaded)
                                                {
                                                    isDeleted = true;
                                                    break;
                                                }
                                            }
                                            // A successor must not be in the delete list and must
                                            // have the same Downloaded value as the deleted entry.
                                            // Example: deleting B from the stored A, B, C, D while
                                            // B plays picks C, or D when C is deleted as well.
                                            if (isDeleted == false && channelinfocollection[k].Downloaded == sdic.Downloaded)
                                            {
                                                SimplifyChannelInfo remainingChannel = new SimplifyChannelInfo();
                                                remainingChannel.CHGUID = channelinfocollection[k].CHGUID;
                                                remainingChannel.Downloaded = channelinfocollection[k].Downloaded;
                                                // The successor is chosen through a refresh message
                                                // with the control center as both sender and
                                                // receiver, and the case returns at once.
                                                this.SendMsgExToDFTM(UIActionMsg.MSG_REFRESHSetChannels, remainingChannel,
                                                    DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, 0, 0);
                                                return result;
                                            }
                                        }
                                        // This break stops the scan after the playing channel's
                                        // position. With no successor found, channel setup is
                                        // posted next.
                                        break;
                                    }
                                }

                                // Reached when no later entry qualifies, including when the
                                // deleted channel was last in the list.
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_INIT_CHANNEL, 0, 0);
                            }
                        }
                    }
                    else
                    {
                        // With no channel playing, CheckChannelStatus runs instead of any
                        // selection.
                        CheckChannelStatus();
                    }

                    break;

                case UIActionMsg.MSG_DELETE_XMLALBUMINFO:

                    // target must be a List of single-entry hashtables, each mapping a ChannelInfo
                    // to the AlbumInfo to delete.
                    List<Hashtable> target1 = (List<Hashtable>)target;
                    foreach (Hashtable albumht in target1)
                    {
                        ChannelInfo ci = new ChannelInfo();
                        AlbumInfo ai = new AlbumInfo();
                        foreach (DictionaryEntry DE in albumht)
                        {
                            ci = ((ChannelInfo)DE.Key).Clone();
                            ai = (AlbumInfo)DE.Value;
                        }
                        // Deletes the album folder and then its entry in the channel's albums.xml.
                        // Only the first entry with that GUID is removed.
                        DFGeneralFunction.DeleteDirectory(general.DownloadPath + ci.CHGUID + "\\" + ai.AlbumGUID);
                        // albums.xml sits inside the channel's GUID folder under the download
                        // path.
                        DFXMLModule.Instance.AlbumFileName = general.DownloadPath + ci.CHGUID + "\\" + "albums.xml";

                        List<XMLAlbumInfo> XML = new List<XMLAlbumInfo>();
                        List<XMLAlbumInfo> savedAlbums = DFXMLModule.Instance.GetAlbumCollection();
                        // XML starts as a copy of the saved list, so an index found in savedAlbums
                        // is the same index in XML.
                        XML.AddRange(savedAlbums.ToArray());
                        for (int i = 0; i < savedAlbums.Count; i++)
                        {
                            if (savedAlbums[i].guid == ai.AlbumGUID)
                            {
                                XML.RemoveAt(i);
                                break;
                            }
                        }

                        DFXMLModule.Instance.AlbumInfoList = XML;
                        DFXMLModule.Instance.IsCommand = false;
                        DFXMLModule.Instance.IsResponse = false;
                        // albums.xml is written once per deleted album, right after its entry is
                        // removed.
                        DFXMLModule.Instance.SetAlbumCollection();
                    }



                    break;

                case UIActionMsg.MSG_DELETE_XMLPHOTOINFO:

                    List<String> del = (List<String>)target;
                    if (del.Count == 0)
                        break;
                    // All paths in the list are expected to share one folder, so photos.xml is
                    // looked up from the first path.
                    string nn = del[0].Replace("file:///", "");
                    // m.Directory is the photo's own folder, one level below the channel's GUID
                    // folder, and photos.xml is looked for there.
                    FileInfo m = new FileInfo(nn);
                    DFXMLModule.Instance.PhotoFileName = m.Directory + "\\" + "photos.xml";

                    List<XMLPhotoInfo> photoSource = DFXMLModule.Instance.GetPhotoCollection();
                    List<XMLPhotoInfo> photoRes = new List<XMLPhotoInfo>();
                    // photoRes starts as a copy of the saved list, so indexes found in photoSource
                    // are valid for RemoveAt on photoRes.
                    photoRes.AddRange(photoSource.ToArray());

                    List<int> intlist = new List<int>();

                    #region 检查Plugin is or Not Account
                    bool plugincheck = false;
                    foreach (ChannelInfo channelitem in allchannelinfo)
                    {
                        // The channel is found by the name of the folder that holds the photo's
                        // folder, which is the channel GUID folder under the download path.
                        if (channelitem.CHGUID.ToLower() == m.Directory.Parent.Name.ToLower())
                        {
                            // plugincheck is set only when the channel's plugin GUID equals the
                            // literal tested here.
                            if (channelitem.PluginGUID == "{60595777-5B25-4924-B892-BCC6BF56B1D3}")
                            {
                                plugincheck = true;
                                break;
                            }
                            else
                            {
                                // The first record whose GUID matches ends the search, whichever
                                // plugin it has.
                                break;
                            }
                        }

                    }
                    #endregion // 检查Plugin is or Not Account

                    foreach (string mm in del)
                    {
                        nn = mm.Replace("file:///", "");
                        m = new FileInfo(nn);
                        // The file is deleted from disk before its XML entry is looked up.
                        DFGeneralFunction.DeleteFile(nn);
                        if (plugincheck)
                        {
                            // Channels of this plugin keep a second file named "_V.jpg" next to
                            // each photo, so both files are deleted together.
                            DFGeneralFunction.DeleteFile(nn.Replace(".jpg", "_V.jpg"));
                        }

                        // A photo matches its XML entry when the entry id plus ".jpg" equals the
                        // file name, ignoring case. A file with no matching entry is deleted from
                        // disk but stays in photos.xml.
                        for (int i = 0; i < photoSource.Count; i++)
                        {
                            // Example: an entry with id "ABC" matches the file abc.jpg.
                            if (photoSource[i].id.ToLower() + ".jpg" == m.Name.ToLower())
                            {
                                intlist.Add(i);
                                break;
                            }
                        }
                    }
                    // The indexes are sorted and then removed from the highest down. Removing a
                    // lower index first would shift every later one and remove the wrong entries.
                    intlist.Sort();

                    for (int i = intlist.Count - 1; i >= 0; i--)
                    {
                        photoRes.RemoveAt(intlist[i]);
                    }
                    DFXMLModule.Instance.PhotoInfoList = photoRes;
                    DFXMLModule.Instance.IsCommand = false;
                    DFXMLModule.Instance.IsResponse = false;
                    // photos.xml is written once, after all the removals.
                    DFXMLModule.Instance.SetPhotoCollection();

                    break;
                case UIActionMsg.MSG_MOVE_NEXT_PHOTO_BY_RMS:

                    // Only the play bit is set here. The pause bit is left as it is, and MainTimer
                    // starts.
                    ShowMode = ShowMode | ShowInfoStatus.SHOW_PLAY_PROGRESSBAR;
                    MainTimer.Start();
                    break;

                case UIActionMsg.MSG_INIT_MAINWINDOW:

                    // Restarting a running timer begins a full new interval after the resize.
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        MainTimer.Stop();
                        MainTimer.Start();
                    }
                    // target must be a boxed System.Windows.Size. The cast throws for any other
                    // type.
                    System.Windows.Size NewSize = (System.Windows.Size)target;
                    // The size is only reshaped when the window matches the primary screen
                    // exactly, that is, in full screen. Any other size is stored as it is.
                    if (NewSize.Width == System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width && NewSize.Height == System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
                    {
                        // The names are crossed on purpose: dw holds the height and dh the width.
                        // The new Size is built as (dh, dw), so width and height come back in the
                        // right order.
                        double dw = NewSize.Height;
                        double dh = NewSize.Width;

                        // LayoutAngle is held as a string, "0" or "90". Any other value leaves the
                        // full-screen size unchanged.
                        if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "0")
                        {
                            // Fits an 800x480 frame inside the screen while keeping that ratio.
                            // For a 1920x1080 screen, 1920/800 = 2.4 and 2.4*480 = 1152, which
                            // does not fit in 1080. So the ratio becomes 1080/480 = 2.25, the
                            // width becomes 1800, and the result is 1800x1080.
                            double ratio = dh / 800;
                            if (ratio * 480 < dw)
                            {
                                // Example for a 1024x768 screen: 1024/800 = 1.28 and 1.28*480 =
                                // 614.4, which fits under 768, so the size becomes 1024x614.4.
                                dw = ratio * 480;
                            }
                            else
                            {
                                ratio = dw / 480;
                                dh = ratio * 800;
                            }

                            NewSize = new System.Windows.Size(dh, dw);
                        }
                        else if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                        {
                            // In the 90 degree layout the width is forced to 0.6 of the height.
                            // For a height of 1080 the width becomes 648.
                            double ratio = dh / dw;

                            // ratio is width over height. Only an exact 0.6 skips the reshape.
                            if (ratio != 0.6)
                            {
                                dh = dw * 0.6;

                                if (dh > NewSize.Width)
                                {
                                    // When 0.6 of the height is wider than the screen, the height
                                    // is set to 0.6 of that new width. Example: a 600x1200 screen
                                    // gives dh 720, then dw 432, so the size becomes 720x432.
                                    dw = dh * 0.6;
                                }
                            }

                            NewSize = new System.Windows.Size(dh, dw);
                        }
                    }

                    // The computed size replaces general.Size in memory only. Nothing is saved in
                    // this case.
                    general.Size = NewSize;
                    // Redraws the current photo at the new size when one is on screen.
                    if (now_pic_count >= 0 && photoinfocollection.Length > now_pic_count)
                    {
                        // pic_count is pulled back to the photo on screen before the relayout, so
                        // playback continues from it.
                        pic_count = now_pic_count;
                        GetLayoutImageThread(photoinfocollection[now_pic_count].Clone());
                    }

                    // When the loading icon is showing, the task manager is sent the ICON_LOADING2
                    // code again after the resize.
                    if (showLoadingIcon)
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_UPDATE_OSD_ICON, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr,
                            ((int)OSD_Icon.ICON_LOADING2).ToString()
                            , null);
                    }
                    break;

                case UIActionMsg.MSG_GET_ALBUM_LIST:

                    // The album-list timer is stopped while this request is handled. Every exit
                    // below except the empty reply starts it again.
                    GetAlbumListTimer.Stop();
                    AlbumInfoCollection alist = new AlbumInfoCollection();
                    ChannelInfo info = new ChannelInfo();
                    String id = String.Empty;
                    String parameter1 = (String)param1;
                    // target is a hashtable of channel id to ChannelInfo. When it holds entries,
                    // the last one read sets id and info.
                    foreach (DictionaryEntry DE in (Hashtable)target)
                    {

                        id = (String)DE.Key;
                        info = ((ChannelInfo)DE.Value).Clone();
                    }

                    try
                    {
                        // Album lists asked for from the UI drop the server and message-id routing
                        // left by an earlier task-manager request.
                        if (from != null && from.ToString() != DFWinMsg.DFTaskMgr + "")
                        {
                            // The routing keys are a fixed prefix plus the channel GUID. Only the
                            // server key is checked before both keys are removed.
                            if (info.CustomizedData.Count > 0 && info.CustomizedData.ContainsKey("IPEVOSERVER-" + info.CHGUID))
                            {
                                info.CustomizedData.Remove("IPEVOSERVER-" + info.CHGUID);
                                info.CustomizedData.Remove("IPEVOMSGID-" + info.CHGUID);
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    
                    // An empty target means the channel is named in param1. "" or "0" gets an
                    // empty reply.
                    if ((target as Hashtable).Count == 0)
                    {
                        // param1 must be a string here. It names the channel, with the
                        // downloaded-channel prefix for a downloaded record.
                        id = (String)param1;
                        //没有内容时返回空Result
                        if (id == "" || id == "0")
                        {
                            Hashtable emptyAlbumReply = new Hashtable();
                            emptyAlbumReply.Add(new DigitalFrame.StructureDefine.ChannelInfo(), new DigitalFrame.StructureDefine.AlbumInfoCollection());
                            // from is compared as text with the task manager's code, so it works
                            // whether from is a boxed int or a string.
                            if (from.ToString() == DFWinMsg.DFTaskMgr + "")
                            {
                                // Task-manager callers get param2 back as param1. That is the same
                                // value stored as the message id further down.
                                this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_ALBUM_LIST, emptyAlbumReply, from, to, param2, null);
                            }
                            else
                            {
                                this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_ALBUM_LIST, emptyAlbumReply, from, to, null, null);
                            }
                            break;
                        }

                        // The "DORMETRODownloadedChannel" prefix marks a downloaded channel. The
                        // id is what is left after the prefix.
                        bool isdownload = false;
                        string idPrefix = (param1 as string);
                        // The prefix is 25 characters long. Shorter ids are compared whole and so
                        // never match it.
                        if ((param1 as string).Length > 25)
                        {
                            idPrefix = (param1 as string).Substring(0, 25);
                        }
                        if (idPrefix == "DORMETRODownloadedChannel")
                        {
                            // Replace strips the prefix wherever it occurs, not only at the start.
                            // Example: prefix plus "abc" gives "abc".
                            id = (param1 as string).Replace("DORMETRODownloadedChannel", "");
                            isdownload = true;
                        }
                        foreach (DigitalFrame.StructureDefine.ChannelInfo cid in allchannelinfo)
                        {
                            // The record must match both the GUID and the downloaded flag taken
                            // from the prefix.
                            if (cid.CHGUID == id && cid.Downloaded == isdownload)
                            {
                                // info is the record in allchannelinfo itself, not a clone, so the
                                // routing keys below are written onto that shared record.
                                info = cid;



                                // The server and message id are stored on the channel, so a later
                                // reply can be sent back to the one who asked.
                                if (info.CustomizedData.ContainsKey("IPEVOSERVER-" + info.CHGUID))
                                {
                                    // to and param2 are stored as text. The existing-key path uses
                                    // ToString, and the new-key path casts to String.
                                    info.CustomizedData["IPEVOSERVER-" + info.CHGUID] = to.ToString();
                                }
                                else
                                {
                                    info.CustomizedData.Add("IPEVOSERVER-" + info.CHGUID, (String)to);
                                }
                                //记录MsgID                    
                                if (info.CustomizedData.ContainsKey("IPEVOMSGID-" + info.CHGUID.ToString()))
                                {
                                    info.CustomizedData["IPEVOMSGID-" + info.CHGUID.ToString()] = param2.ToString();
                                }
                                else
                                {
                                    info.CustomizedData.Add("IPEVOMSGID-" + info.CHGUID.ToString(), (String)param2);
                                }
                                (target as Hashtable).Add(cid.CHGUID, info);
                                break;
                            }
                        }
                    }
                    // Album lists for stored channels are fetched through the album-list timer.
                    // Lists for downloaded channels are read from albums.xml below.
                    if (info.Downloaded == false)
                    {
                        bool notQueued = true;
                        // A channel that is already waiting is not queued again.
                        foreach (Hashtable listht in GetAlbumListHashList)
                        {
                            foreach (DictionaryEntry dd in listht)
                            {
                                // A channel counts as queued when any waiting hashtable holds a
                                // record with the same GUID and Downloaded value.
                                if ((dd.Value as ChannelInfo).CHGUID == info.CHGUID && (dd.Value as ChannelInfo).Downloaded == info.Downloaded)
                                {
                                    notQueued = false;
                                }
                            }
                        }
                        if (notQueued)
                        {

                            if (channel != null && info.CHGUID == channel.CHGUID && info.Downloaded == channel.Downloaded)
                            {
                                // While the playing channel is still loading photos, the current
                                // album list is returned at once rather than queued.
                                if (end_index > 0 || (GetWebImage != null && GetWebImage.IsAlive))
                                {
                                    //此时进行对相册获取的直接返回，原因是此时程序正在执行图片加载
                                    Hashtable albumht = new Hashtable();
                                    AlbumInfoCollection ict = new AlbumInfoCollection();
                                    // The playing channel's current album list is copied into ict,
                                    // which is what the reply sends.
                                    albuminfocollection.CopyTo(ict);
                                    if (info.CustomizedData.ContainsKey("IPEVOSERVER-" + info.CHGUID))
                                    {
                                        // Replies routed to a server get blank album GUIDs.
                                        for (int i = 0; i < ict.Count; i++)
                                        {
                                            ict[i].AlbumGUID = "";
                                        }
                                    }
                                    albumht.Add(info, ict);

                                    if (info.CustomizedData.ContainsKey("IPEVOSERVER-" + info.CHGUID))
                                    {
                                        // Routed replies go out as coming from the task manager,
                                        // to the stored server, with the stored message id as
                                        // param1.
                                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_ALBUM_LIST, albumht, DFWinMsg.DFTaskMgr, (string)info.CustomizedData["IPEVOSERVER-" + info.CHGUID], (string)info.CustomizedData["IPEVOMSGID-" + info.CHGUID], null);
                                    }
                                    else
                                    {
                                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_ALBUM_LIST, albumht, DFWinMsg.FROM_UI, null, null, null);
                                    }

                                    if (_SpecifyAlbumId != null && _SpecifyAlbumId != string.Empty)
                                    {
                                        channel.CurrentAlbumId = _SpecifyAlbumId;
                                    }
                                    // The playing channel is announced again after the reply, with
                                    // any pending album id applied first.
                                    this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                    GetAlbumListTimer.Start();
                                    break;
                                }
                            }

                            // Requests from the task manager with server routing are answered
                            // right away.
                            if (from != null && from.ToString() == DFWinMsg.DFTaskMgr + "" && info.CustomizedData.Count > 0 && info.CustomizedData.ContainsKey("IPEVOSERVER-" + info.CHGUID))
                            {
                                SyncGetChannelAlbumList((Hashtable)target);
                                GetAlbumListTimer.Start();
                                break;
                            }
                            // Otherwise the request hashtable is queued, and GetAlbumListTimer
                            // processes it later.
                            GetAlbumListHashList.Add((Hashtable)target);
                        }
                        // Reached both when the request was queued and when an identical one was
                        // already waiting.
                        GetAlbumListTimer.Start();
                        break;
                    }



                    AlbumInfo ai_x = new AlbumInfo();
                    XMLAlbumInfo xai = new XMLAlbumInfo();
                    // Downloaded records read their albums from albums.xml in the channel's
                    // folder. A missing file gives an empty list and an empty reply.
                    DFXMLModule.Instance.AlbumFileName = general.DownloadPath + info.CHGUID + "\\albums.xml";
                    FileInfo albumfile = new FileInfo(DFXMLModule.Instance.AlbumFileName);
                    List<XMLAlbumInfo> lxml = new List<XMLAlbumInfo>();
                    if (albumfile.Exists)
                    {
                        lxml = DFXMLModule.Instance.GetAlbumCollection();
                    }
                    foreach (XMLAlbumInfo item in lxml)
                    {
                        ai_x = new AlbumInfo();
                        ai_x.Account = item.account;
                        ai_x.Title = item.name;
                        // Album GUIDs are sent only to non-task-manager callers.
                        if (from.ToString() != DFWinMsg.DFTaskMgr + "")
                        {
                            ai_x.AlbumGUID = item.guid;
                        }
                        ai_x.Description = item.description;
                        ai_x.Id = item.id;
                        alist.Add(ai_x);

                    }


                    Hashtable albumListReply = new Hashtable();
                    // The reply maps the channel record to its album list.
                    albumListReply.Add(info, alist);
                    if (from.ToString() == DFWinMsg.DFTaskMgr + "")
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_ALBUM_LIST, albumListReply, from, to, param2, null);

                    }
                    else
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_ALBUM_LIST, albumListReply, from, to, null, null);
                    }
                    GetAlbumListTimer.Start();
                    break;

                case UIActionMsg.MSG_CANCLE_UI_THREAD:
                    // DeleteThread stops the playback threads before the layout is saved.
                    this.DeleteThread();
                    // The layout recorded in PreShowMode becomes the saved show mode. With none of
                    // the four layout bits set, general.ShowMode is saved unchanged.
                    if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(this.PreShowMode))
                    {
                        general.ShowMode = ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL;
                    }
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(this.PreShowMode))
                    {
                        general.ShowMode = ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1;
                    }
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(this.PreShowMode))
                    {
                        general.ShowMode = ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2;

                    }
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(this.PreShowMode))
                    {
                        general.ShowMode = ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL;
                    }
                    DFSM.SetGeneralSetting(general);

                    // Releases whoever waits for the layout change to finish.
                    ChangeLayoutWaitEvent.Release();
                    break;

                case UIActionMsg.MSG_STOP_NEXT_PHOTO:
                    // Both the advance timer and the photo timeout stop, so nothing moves on while
                    // paused.
                    MainTimer.Stop();
                    if (GetPhotoTimeout.Enabled)
                        GetPhotoTimeout.Stop();
                    // stoppicid is always -1 here, so the case ends after the pause flags are set.
                    int stoppicid = -1;
                    Console.WriteLine("Pause: pausephotoid=" + stoppicid);
                    Console.WriteLine("Pause: now_pic_count=" + now_pic_count);

                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        // The pause bit is set and the play bit cleared only when playback was on.
                        // A frame already paused keeps its bits.
                        ShowMode = ShowMode | ShowInfoStatus.SHOW_PAUSE_PROGRESSBAR;
                        ShowMode = ShowMode & ~ShowInfoStatus.SHOW_PLAY_PROGRESSBAR;
                    }
                    if (stoppicid == -1)
                    {
                        break;
                    }
                    pic_count = now_pic_count = stoppicid;
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_CONTINUE_TO_NEXT, 0, 0);
                    break;

                case UIActionMsg.MSG_CONTINUE_NEXT_PHOTO:

                    // The photo timeout restarts first. The task manager is then told to continue
                    // only when the request came from the UI.
                    if (!GetPhotoTimeout.Enabled)
                        GetPhotoTimeout.Start();
                    if (from.ToString() == DFWinMsg.FROM_UI + "")
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CONTINUE_PLAY, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);

                    }
                    // Only a frame that was not playing flips the bits and restarts MainTimer, so
                    // a repeated continue does not reset the timer.
                    if (!ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        ShowMode = ShowMode | ShowInfoStatus.SHOW_PLAY_PROGRESSBAR;
                        ShowMode = ShowMode & ~ShowInfoStatus.SHOW_PAUSE_PROGRESSBAR;

                        MainTimer.Stop();
                        // Play resumes after 3 seconds.
                        MainTimer.Interval = 3000;
                        MainTimer.Start();
                    }

                    break;
                case UIActionMsg.MGS_HDD_MOVE_NEXT:

                    // When CheckRunAction returns false, the command ends with nothing changed.
                    if (!CheckRunAction())
                    {
                        return result;
                    }
                    int next = 0;
                    // param1 is a photo number counted from 1. 0 or null keeps the current photo.
                    if (param1 != null && (int)param1 > 0)
                    {
                        // Example: param1 3 gives index 2.
                        next = (int)param1 - 1;
                    }
                    else
                    {
                        next = this.pic_count;
                    }

                    this.MainTimer.Stop();
                    Console.WriteLine("UIActionMsg.MSG_NEXT:::::MainTimer.Stop()" + next);
                    // NextPictureTimer performs the move once it ticks.
                    this.NextPictureTimer.Stop();

                    // pic_count only changes after both timers are stopped, so no tick sees a
                    // half-updated index.
                    this.pic_count = this.CheckCurrentAlbum(false, next);
                    Console.WriteLine("@@@@@@@@@@@@@@@@@@@@@ = " + DigitalFrame.ImageModule.ImageModule.Instance.NextPhotoIndicator);

                    // NextPictureTimer starts only after pic_count holds the new index.
                    NextPictureTimer.Start();

                    break;
                case UIActionMsg.MGS_HDD_MOVE_PREVIOUS:

                    if (!CheckRunAction())
                    {
                        return result;
                    }
                    int pre = 0;
                    this.MainTimer.Stop();
                    if (param1 != null && (int)param1 > 0)
                    {
                        pre = (int)param1 - 1;
                    }
                    else
                    {
                        pre = this.pic_count;
                    }


                    this.MainTimer.Stop();
                    this.PrePictureTimer.Stop();
                    // CheckCurrentAlbum is called with true here, where the next-photo case passes
                    // false, and PrePictureTimer performs the move.
                    this.pic_count = this.CheckCurrentAlbum(true, pre);
                    this.PrePictureTimer.Start();

                    break;


                case UIActionMsg.MSG_REFRESHSetChannels:
                    // A null target means no channel: the playback threads are stopped and the
                    // empty state is shown.
                    if (target == null)
                    {
                        DeleteThread();
                        CheckChannelStatus();
                        break;
                    }

                    ChannelInfo ed = new ChannelInfo();

                    // target must be a SimplifyChannelInfo holding the GUID and the Downloaded
                    // flag of the record to play.
                    SimplifyChannelInfo refreshinfo = (SimplifyChannelInfo)target;

                    // ed stays a new, empty ChannelInfo when no record matches.
                    foreach (ChannelInfo e in allchannelinfo)
                    {
                        if (e.CHGUID == refreshinfo.CHGUID && e.Downloaded == refreshinfo.Downloaded)
                        {
                            ed = e;
                            break;
                        }
                    }

                    // Only the first playlist in use is checked. A channel outside it is refused
                    // with an error code.
                    foreach (PlaylistInfo playl in general.PlaylistCollection)
                    {
                        if (playl.Inuse)
                        {
                            // Contains checks only the GUID, not whether the record is stored or
                            // downloaded.
                            if (playl.Channel_Ids.Contains(ed.CHGUID))
                                break;
                            else
                            {
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_SEND_ERRORCODE, DFWinMsg.NOT_EXIST_CHANNEL_IN_PLAYLIST, 0);

                                return 0;
                            }
                        }
                    }
                    // Picking the channel that is already playing only clears the one-off choice
                    // and resumes the timer.
                    if (channel != null && channel.CHGUID == ed.CHGUID && channel.Downloaded == ed.Downloaded)
                    {

                        // A pending album choice is dropped when the same channel is chosen again.
                        if (_SpecifyAlbumId != null)
                        {
                            _SpecifyAlbumId = null;
                        }
                        if (channel.IsSpecifyChannel)
                        {
                            channel.IsSpecifyChannel = false;
                        }

                        if (!MainTimer.Enabled && ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                            MainTimer.Start();

                        break;
                    }

                    if (channel != null)
                    {
                        // ChannelTimer stops, so the automatic channel change does not fire during
                        // the switch.
                        ChannelTimer.Stop();
                    }
                    // Any pending album choice is cleared before the new channel is taken.
                    _SpecifyAlbumId = null;
                    // IsSpecifyChannel marks a channel chosen by the user, so it switches without
                    // waiting for the channel interval.
                    ed.IsSpecifyChannel = true;

                    // ed becomes the playing channel. It is the record in allchannelinfo itself,
                    // not a copy.
                    channel = ed;
                    // DeleteThread stops the old channel's threads before the change is announced.
                    this.DeleteThread();
                    if(channel != null)
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    }

                    if (channel != null)
                    {                       
                        // Stop followed by Start restarts the countdown even when the timer was
                        // already running.
                        SpecifyChannelTimer.Stop();
                        // The switch itself is done by SpecifyChannelTimer once the threads have
                        // been stopped.
                        SpecifyChannelTimer.Start();
                        if(_SpecifyAlbumId != null)
                        channel.CurrentAlbumId = _SpecifyAlbumId;
                    }
                    else
                    {
                        CheckChannelStatus();
                    }
                    break;

                case UIActionMsg.MSG_SELECT_CHANNEL:

                    // target is a channel GUID string, with the downloaded-channel prefix for a
                    // downloaded record.
                    String PlaylistGUID = (String)target;

                    string g = "";
                    if (PlaylistGUID.Length > 25)
                    {
                        g = PlaylistGUID.Substring(0, 25);
                    }
                    // A prefixed id chooses the downloaded entry. The playlist in use remembers
                    // the choice, and it is saved only when it changes.
                    if (g == "DORMETRODownloadedChannel")
                    {
                        PlaylistGUID = (target as String).Replace(g, "");
                        if (channel != null && channel.CHGUID != PlaylistGUID)
                        {
                            channel.IsSpecifyChannel = true;
                        }
                        // The result of SearchPlayListIndexInuse is used directly as an index, so
                        // a playlist in use must exist when this case runs.
                        if (!general.PlaylistCollection[general.PlaylistCollection.SearchPlayListIndexInuse()].CurrrentChannelIsDownload)
                        {
                            general.PlaylistCollection[general.PlaylistCollection.SearchPlayListIndexInuse()].CurrrentChannelIsDownload = true;
                            DFSM.SetGeneralSetting(general);
                        }
                    }
                    else
                    {
                        //如果当前Channel对象不为空并且当前传入的Channel Id 不等于当前频道的Id 则忽略时间间隙执行转换频道.
                        if (channel != null && channel.CHGUID != (String)target)
                        {
                            channel.IsSpecifyChannel = true;
                        }
                        if (general.PlaylistCollection[general.PlaylistCollection.SearchPlayListIndexInuse()].CurrrentChannelIsDownload)
                        {
                            general.PlaylistCollection[general.PlaylistCollection.SearchPlayListIndexInuse()].CurrrentChannelIsDownload = false;
                            DFSM.SetGeneralSetting(general);
                        }
                    }
                    // Same first-in-use playlist check as in the refresh case, made on the GUID
                    // with the prefix stripped.
                    foreach (PlaylistInfo playl in general.PlaylistCollection)
                    {
                        if (playl.Inuse)
                        {
                            if (playl.Channel_Ids.Contains(PlaylistGUID))
                                break;
                            else
                            {
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_SEND_ERRORCODE, DFWinMsg.NOT_EXIST_CHANNEL_IN_PLAYLIST, 0);

                                return 0;
                            }
                        }
                    }
                    ChannelInfoCollection cic = new ChannelInfoCollection();
                    allchannelinfo.CopyTo(cic);
                    // Sends a refresh for the matching entry, picked by the playlist's downloaded
                    // flag.
                    foreach (ChannelInfo cd in cic)
                    {


                        if (cd.CHGUID == PlaylistGUID && general.PlaylistCollection[general.PlaylistCollection.SearchPlayListIndexInuse()].CurrrentChannelIsDownload == cd.Downloaded)
                        {
                            SimplifyChannelInfo playlistChannel = new SimplifyChannelInfo();
                            playlistChannel.CHGUID = cd.CHGUID;
                            playlistChannel.Downloaded = cd.Downloaded;
                            // The refresh message performs the channel switch for the entry whose
                            // Downloaded value matches the playlist's flag.
                            this.SendMsgToDFTM(UIActionMsg.MSG_REFRESHSetChannels, playlistChannel);
                        }
                    }

                    //只有不为none的时候才能设置播放列表
                    int listindex = allchannelinfo.SearchIndexbyChannelGUID(PlaylistGUID);
                    if (listindex == -1)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_SEND_ERRORCODE, DFWinMsg.NOT_EXIST_CHANNEL_IN_PLAYLIST, 0);
                        // If the channel cannot be found and playback was waiting on it, the pause
                        // is released and the play state is cleared.
                        if (CheckPlaying)
                        {
                            this.SendMsgExToDFTM(UIActionMsg.MSG_RESUME_PAUSE_ACTION, 8, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                            {
                                this.SendMsgExToDFTM(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                // The stop is both forwarded and run here through a direct SendMsg
                                // call, so this frame pauses at once.
                                this.SendMsg(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, null, null);
                            }
                            // CheckPlaying is cleared, so the next selection is not checked this
                            // way.
                            CheckPlaying = false;
                        }
                        break;
                    }
                    break;


                case UIActionMsg.MSG_MOVE_NEXT_CHANNEL:

                    // Changing channel while paused resumes playback first.
                    if (ShowInfoStatus.Instance.IS_SHOW_PAUSE(ShowMode))
                    {
                        this.ShowMode = this.ShowMode | ShowInfoStatus.SHOW_PLAY_PROGRESSBAR;
                        this.ShowMode = this.ShowMode & ~ShowInfoStatus.SHOW_PAUSE_PROGRESSBAR;
                        // The continue request goes to the task manager and is then run here as
                        // well.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CONTINUE_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        this.SendMsg(UIActionMsg.MSG_CONTINUE_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, null, null);
                    }

                    // DeleteThread runs after the new channel is announced. ChangeChannelTimer
                    // then loads it.
                    channel = DFSM.GetNextChannelForPlay();
                    // When GetNextChannelForPlay returns null, the threads are still stopped and
                    // CheckChannelStatus then runs.
                    if (channel != null)
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    this.DeleteThread();
                    if (channel != null)
                    {
                        ChangeChannelTimer.Stop();
                        ChangeChannelTimer.Start();
                        if (_SpecifyAlbumId != null)
                        {
                            channel.CurrentAlbumId = _SpecifyAlbumId;
                        }
                    }
                    else
                        CheckChannelStatus();

                    // ChannelTimer is stopped on every path of this case, after the switch has
                    // started.
                    this.ChannelTimer.Stop();
                    break;

                case UIActionMsg.MSG_MOVE_PREVIOUS_CHANNEL:

                    if (ShowInfoStatus.Instance.IS_SHOW_PAUSE(ShowMode))
                    {
                        this.ShowMode = this.ShowMode | ShowInfoStatus.SHOW_PLAY_PROGRESSBAR;
                        this.ShowMode = this.ShowMode & ~ShowInfoStatus.SHOW_PAUSE_PROGRESSBAR;

                        this.SendMsgExToDFTM(UIActionMsg.MSG_CONTINUE_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        this.SendMsg(UIActionMsg.MSG_CONTINUE_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, null, null);
                    }


                    // Mirrors the next-channel case, using GetPreviousChannelForPlay.
                    channel = DFSM.GetPreviousChannelForPlay();
                    if (channel != null)
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    this.DeleteThread();
                    if (channel != null)
                    {
                        ChangeChannelTimer.Stop();
                        ChangeChannelTimer.Start();
                        if (_SpecifyAlbumId != null)
                        {
                            channel.CurrentAlbumId = _SpecifyAlbumId;
                        }
                    }
                    else
                        this.CheckChannelStatus();
                    this.ChannelTimer.Stop();
                    break;

                case UIActionMsg.MSG_PREPARE_LAYOUT_CHANGE:
                    // The reply echoes target with the caller's routing before the threads are
                    // stopped.
                    SendMsgExToDFTM(UIActionMsg.MSG_OK_FOR_LAYOUT_CHANGE, target, from, to, null, null);
                    DeleteThread();

                    //设置Timer
                    RetryTimer.Interval = 5000;
                    RetryTimer.Start();

                    break;
                case UIActionMsg.MSG_ZOOM_INIT:
                    // result, the success code, is sent as the target of the reply.
                    SendMsgExToDFTM(UIActionMsg.MSG_ZOOM_SEND_INIT, result, from, to, null, null);
                    break;

                case UIActionMsg.MGS_MOVE_NEXT:
                    if (!CheckRunAction())
                    {
                        return result;
                    }
                    // A negative now_pic_count means no photo is on screen, and the jump is
                    // ignored.
                    if (now_pic_count < 0)
                    {
                        break;
                    }
                    int cpr = now_pic_count;
                    if (param1 != null && (int)param1 > 0)
                    {
                        // param1 is counted from 1. 0 or null keeps the photo on screen.
                        cpr = (int)param1 - 1;
                    }
                    // An index outside the photo list is ignored.
                    if (cpr >= photoinfocollection.Length || cpr < 0)
                        break;
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        MainTimer.Stop();
                        // After a manual jump, 2 more seconds are added before the next automatic
                        // one.
                        MainTimer.Interval = 1000 * general.ImageInterval + 2000;
                        MainTimer.Start();
                    }
                    if (from != null && from.ToString() == DFWinMsg.DFTaskMgr + "")
                    {
                        string photourl = String.Empty;
                        photourl = photoinfocollection[cpr].PhotoURL;
                        // The jump runs on a background thread, with the photo URL as its
                        // argument.
                        new Thread(GotoThread) { IsBackground = true }.Start(photourl);
                        break;

                    }
                    else
                    {
                        String url = "";
                        ChannelInfo pinfo = (ChannelInfo)target;
                        url = photoinfocollection[cpr].PhotoURL;
                        // An empty URL ends the case with no jump.
                        if (url != "")
                        {
                            new Thread(GotoThread) { IsBackground = true }.Start(url);
                        }
                        else
                            break;

                    }
                    break;

                case UIActionMsg.MGS_MOVE_NEXT_WEB:

                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        MainTimer.Stop();
                        MainTimer.Interval = 1000 * general.ImageInterval + 2000;
                        MainTimer.Start();
                    }

                    if (target != null)
                    {
                        // "DefaultMyPicturesChannel" means the user's Pictures folder.
                        if ((string)target == "DefaultMyPicturesChannel")
                        {
                            target = Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                        }
                    }
                    // target must be a string. An empty string does nothing.
                    if ((string)target != "")
                    {
                        //url不为空
                        if ((target as string).ToLower().IndexOf("http://") == -1)
                        {
                            DirectoryInfo rundir = new DirectoryInfo((string)target);
                            if (rundir.Exists == false)
                            {
                                break;
                            }

                            new Thread(GotoThread) { IsBackground = true }.Start((string)target);
                        }
                        else
                        {

                            // Web URLs go to GotoThread with no check.
                            new Thread(GotoThread) { IsBackground = true }.Start((string)target);
                        }



                    }

                    break;

                case UIActionMsg.MGS_MOVE_PREVIOUS_WEB:

                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        MainTimer.Stop();
                        MainTimer.Interval = 1000 * general.ImageInterval + 2000;
                        MainTimer.Start();
                    }

                    // Same path and URL handling as the next-web case, without the Pictures-folder
                    // alias.
                    if ((string)target != "")
                    {
                        //url不为空
                        if ((target as string).ToLower().IndexOf("http://") == -1)
                        {
                            DirectoryInfo rundir = new DirectoryInfo((string)target);
                            if (rundir.Exists == false)
                            {
                                break;
                            }

                            new Thread(GotoThread) { IsBackground = true }.Start((string)target);
                        }
                        else
                        {

                            new Thread(GotoThread) { IsBackground = true }.Start((string)target);
                        }



                    }

                    break;
                case UIActionMsg.MSG_MANUAL_ROTATE_RIGHT:
                
                    if (!CheckRunAction())
                    {
                        return result;
                    }
                   
                    // Photos from these plugins are not rotated here. A network icon is shown for
                    // each known device instead.
                    if (channel.PluginGUID == "{60595777-5B25-4924-B892-BCC6BF56B1D3}" || channel.PluginGUID == "{1FF28BCF-F1E8-4b79-92A7-147994A47858}" || channel.PluginGUID == "{727BCD88-6967-4ef9-A66A-C06441E43726}")
                    {
                        if (general.ProvenceID != null && general.ProvenceID.Count > 0)
                        {
                            foreach (System.Collections.Hashtable provence in general.ProvenceID)
                            {
                                this.SendMsgExToDFTM(UIActionMsg.MSG_UPDATE_OSD_ICON, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, ((int)OSD_Icon.ICON_LOADING2).ToString(), null);
                                SendHideIconTimer.Stop();
                                SendHideIconTimer.Start();
                            }

                        }
                        break;
                    }

                    // Nothing is rotated while the current album is empty.
                    if (albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId) >= 0 && albuminfocollection[albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId)].PhotoCount == 0)
                    {
                        break;
                    }
                    if (param1 != null && (int)param1 > 0)
                    {
                        // Example: param1 1 gives index 0. A value beyond the photo list ends the
                        // case.
                        int pr = (int)param1 - 1;
                        if (pr >= photoinfocollection.Length || pr <= -1)
                            break;
                        if (now_pic_count != pr)
                        {
                            pic_count = now_pic_count = pr;

                        }
                    }
                    if (now_pic_count != pic_count)
                    {
                        // pic_count is pulled back to the photo on screen, so the rotation applies
                        // to what is shown.
                        this.pic_count = this.now_pic_count;
                    }

                    // The UI is told a layout change is under way before the timers stop.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_IAMBUSY_FOR_LAYOUT_CHANGE, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    showLoadingIcon = false;
                    this.MainTimer.Stop();
                    SendRotateToHWTimer.Stop();
                    SendRotateTimer.Stop();
                    // FinishTransition ends any transition in progress before the orientation
                    // changes.
                    DigitalFrame.ImageModule.ImageModule.Instance.FinishTransition();

                    // An empty or missing orientation counts as "0", so the parse below has a
                    // number to read.
                    if (photoinfocollection[now_pic_count].Orientation == null || photoinfocollection[now_pic_count].Orientation == "")
                    {
                        photoinfocollection[now_pic_count].Orientation = "0";
                    }

                    int parsedOrientation = 0;
                    // A value that is not a number is also reset to "0", so the int.Parse on the
                    // next step cannot throw.
                    bool success = int.TryParse(photoinfocollection[now_pic_count].Orientation, out parsedOrientation);
                    if (!success)
                    {
                        photoinfocollection[now_pic_count].Orientation =  "0";
                    }

                    // Turning right adds 90 degrees and wraps back to 0 after 270. From 270,
                    // adding 90 gives 360, which is stored as "0", so the value always stays in 0,
                    // 90, 180 or 270.
                    int angle = int.Parse(photoinfocollection[now_pic_count].Orientation) + 90;
                    if (angle > 270)
                    {
                        angle = 0;
                    }
                    photoinfocollection[now_pic_count].Orientation= angle.ToString();

                    // The rotate timers send the new orientation to the screen and to the device.
                    if (!SendRotateToHWTimer.Enabled)
                    {
                        SendRotateToHWTimer.Start();
                    }
                    if (!SendRotateTimer.Enabled)
                    {
                        SendRotateTimer.Start();
                    }
                    break;

                case UIActionMsg.MSG_MANUAL_ROTATE_LEFT:
                    if (!CheckRunAction())
                    {
                        return result;
                    }
                    
                    if (channel.PluginGUID == "{60595777-5B25-4924-B892-BCC6BF56B1D3}" || channel.PluginGUID == "{1FF28BCF-F1E8-4b79-92A7-147994A47858}" || channel.PluginGUID == "{727BCD88-6967-4ef9-A66A-C06441E43726}")
                    {
                        if (general.ProvenceID != null && general.ProvenceID.Count > 0)
                        {
                            foreach (System.Collections.Hashtable provence in general.ProvenceID)
                            {
                                this.SendMsgExToDFTM(UIActionMsg.MSG_UPDATE_OSD_ICON, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, ((int)OSD_Icon.ICON_LOADING2).ToString(), null);
                                SendHideIconTimer.Stop();
                                SendHideIconTimer.Start();
                            }

                        }
                        break;
                    }

                    // Same checks as rotate-right, but param1 is not read here, so the photo on
                    // screen is always the one turned.
                    if (albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId) >= 0 && albuminfocollection[albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId)].PhotoCount == 0)
                    {
                        break;
                    }
                    this.SendMsgExToDFTM(UIActionMsg.MSG_IAMBUSY_FOR_LAYOUT_CHANGE, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    showLoadingIcon = false;
                    this.MainTimer.Stop();
                    SendRotateToHWTimer.Stop();
                    SendRotateTimer.Stop();

                    DigitalFrame.ImageModule.ImageModule.Instance.FinishTransition();
                    // pic_count is pulled back to the photo on screen, as in rotate-right.
                    if (now_pic_count != pic_count)
                    {
                        pic_count = this.now_pic_count;
                    }

                    if (photoinfocollection[now_pic_count].Orientation == null || photoinfocollection[now_pic_count].Orientation == "")
                    {
                        photoinfocollection[now_pic_count].Orientation = "0";
                    }

                    // Turning left subtracts 90 degrees and wraps below 0 to 270. From "0",
                    // subtracting 90 gives -90, which is stored as "270".
                    int angleDown = int.Parse(photoinfocollection[now_pic_count].Orientation) - 90;
                    if (angleDown < 0)
                    {
                        angleDown = 270;
                    }
                    photoinfocollection[now_pic_count].Orientation = angleDown.ToString();

                    if (!SendRotateToHWTimer.Enabled)
                    {
                        SendRotateToHWTimer.Start();
                    }
                    if (!SendRotateTimer.Enabled)
                    {
                        SendRotateTimer.Start();
                    }

                    break;


                case UIActionMsg.MGS_MOVE_NEXT_PHOTO:
                    if (!CheckRunAction())
                    {
                        return result;
                    }


                    // Flag 128 is set through the dispatcher, in the same way as at start-up.
                    DispatcherTimer tt = new DispatcherTimer();
                    Thread refreshThread = new Thread((object o) =>
                    {
                        tt.Dispatcher.BeginInvoke(
                           System.Windows.Threading.DispatcherPriority.Normal,
                           (ParamUIAction)(SetShowModeDispacher), o);
                    });
                    Hashtable refreshMode = new Hashtable();
                    // The hashtable maps SHOW_REFREASH to 0 and is handed to SetShowModeDispacher
                    // through the thread.
                    refreshMode.Add(ShowInfoStatus.SHOW_REFREASH, 0);
                    refreshThread.IsBackground = true;
                    refreshThread.Start(refreshMode);
                    // channel.Resource picks the album-change logic. channel must not be null when
                    // this case runs.
                    switch (channel.Resource)
                    {

                        //Flickr
                        case PhotoResource.Flickr:
                            change_album = true;
                            double start_index1 = 0;
                            // wrapCount counts how many times the album list has wrapped. Moving past (wrapCount
                            // + 1) * count means the channel is finished, and the next channel is
                            // requested.
                            int wrapCount = channel.CurrentAlbum / albuminfocollection.Count;
                            // ChangeAlbum updates channel by ref and returns a photo index, held
                            // as a double, for the album it moves to.
                            start_index1 = DFSM.ChangeAlbum(ref channel, albuminfocollection, photoinfocollection[pic_count]);

                            // Example: 4 albums and CurrentAlbum 5 give wrapCount 1. A new
                            // CurrentAlbum of 8 reaches (1 + 1) * 4 and ends the channel.
                            if (channel.CurrentAlbum >= (wrapCount + 1) * albuminfocollection.Count || start_index1 >= photoinfocollection.Length)//说明是下一个
                            {
                                // CurrentAlbum is held at the wrap boundary before the
                                // not-new-channel message is posted.
                                channel.CurrentAlbum = (wrapCount + 1) * albuminfocollection.Count;
                                // Clears the temporary image folder before the photo range is
                                // reloaded.
                                DigitalFrame.GeneralFunction.DFGeneralFunction.DeleteDirectory("C:\\DORMETRO_DigitalFrame\\");
                                // StringToHGlobalAuto makes unmanaged copies of the GUID and of
                                // the Downloaded flag as text, and their pointers are the two
                                // message parameters.
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle,
                                DFWinMsg.MSG_NOT_NEW_CHANNEL,
                                Marshal.StringToHGlobalAuto(channel.CHGUID),
                                Marshal.StringToHGlobalAuto(channel.Downloaded + ""));

                            }
                            else if (start_index1 >= end_index)
                            {

                                // Past the loaded range, the fixed temporary folder is cleared,
                                // and start_index, end_index and pic_count all move to the
                                // returned index.
                                DigitalFrame.GeneralFunction.DFGeneralFunction.DeleteDirectory("C:\\DORMETRO_DigitalFrame\\");

                                start_index = end_index = pic_count = (int)start_index1;
                            }
                            else
                            {
                                // Inside the loaded range, only pic_count moves.
                                pic_count = (int)start_index1;
                            }
                            // current_album follows the channel's CurrentAlbum after each change.
                            current_album = channel.CurrentAlbum;
                            break;
                        // The HD case has no wrap check. Only the loaded-range test decides
                        // whether the range restarts.
                        case PhotoResource.HD:
                            change_album = true;
                            double start_index2 = 0;
                            start_index2 = DFSM.ChangeAlbum(ref channel, albuminfocollection, photoinfocollection[pic_count]);

                            if (start_index2 >= end_index)
                            {
                                DigitalFrame.GeneralFunction.DFGeneralFunction.DeleteDirectory("C:\\DORMETRO_DigitalFrame\\");
                                start_index = end_index = pic_count = (int)start_index2;
                            }
                            else
                            {
                                pic_count = (int)start_index2;
                            }
                            current_album = channel.CurrentAlbum;
                            break;
                        default: //调用默认
                            // Any other resource calls ChangeImage(true) instead of an album
                            // change.
                            ChangeImage(true);
                            break;
                    }
                    break;
                case UIActionMsg.MGS_CHANGE_ALBUM_API:
                    // pc is the photo index the album change lands on. ab_id stays null until
                    // target is read.
                    int pc = 0;
                    String ab_id = null;
                    // With no channel, the album id is kept and used once a channel starts.
                    if (channel == null)
                    {
                        //如果是数据库里面的列表，channel为空,设置默认的albumid;
                        _SpecifyAlbumId = (string)target;
                        break;
                    }
                    if (channel.CurrentAlbumId == null)
                    {
                        channel.CurrentAlbumId = "";
                    }
                    channel.CurrentAlbumId = (string)target;
                    // The change is announced before any index work is done.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    // For a user-chosen channel, the album is applied when that channel loads.
                    if (channel.IsSpecifyChannel == true)
                    {
                        //如果是网址发来的直接缓存ID处理.
                        _SpecifyAlbumId = (string)target;
                    }
                    else
                    {
                        MainTimer.Stop();
                        if (target != null)
                        {
                            ab_id = (String)target;
                            // ChangeSpecifyAlbum updates the channel and the album list by ref and
                            // returns a photo index, cast to int.
                            pc = (int)DFSM.ChangeSpecifyAlbum(ref channel, ref albuminfocollection, ab_id);
                        }
                        else
                        {
                            pc = (int)DFSM.ChangeSpecifyAlbum(ref channel, ref albuminfocollection, null);
                        }

                        // When pc falls inside the album, it steps back to the album's first
                        // photo.
                        if (pc > 0 && photoinfocollection.Length > pc && photoinfocollection[pc].AlbumId == ab_id)
                        {
                            int initpc = pc;
                            // Walks back from pc to the first photo whose predecessor is in
                            // another album. Example: album X at 10 to 14 with pc 13 gives pc 10.
                            // With pc 10, photo 9 differs at once, so pc stays 10.
                            for (int h = initpc; h >= 0; h--)
                            {
                                if (photoinfocollection[h].AlbumId != ab_id)
                                {
                                    if (h == (initpc - 1))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        pc = h + 1;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (pc > 0 && photoinfocollection.Length > pc)
                        {
                            // When pc is not in the album, the first photo of the album at or
                            // after pc is taken. Failing that, the nearest one before it is taken.
                            int initpc = pc;
                            for (int h = initpc; h < photoinfocollection.Length; h++)
                            {
                                if (photoinfocollection[h].AlbumId == ab_id)
                                {
                                    pc = h;
                                    break;
                                }
                            }
                            if (photoinfocollection[pc].AlbumId != ab_id)
                            {
                                for (int h = initpc; h > 0; h--)
                                {
                                    if (photoinfocollection[h].AlbumId == ab_id)
                                    {
                                        pc = h;
                                        break;
                                    }
                                }
                            }
                        }
                        // Staying at a later photo of the same album keeps the position.
                        if (pic_count > pc && photoinfocollection[pic_count].AlbumId == ab_id)
                        {
                            pc = pic_count;
                        }

                        if (channel.CurrentAlbumId == (String)target)
                        {
                            // If the current photo is already in the album, playback simply
                            // resumes.
                            int sameAlbumIndex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                            // Example: an album starting at pc 10 with 5 photos and now_pic_count
                            // 12 resumes without moving. now_pic_count 10 does not, because the
                            // test is strictly greater.
                            if (sameAlbumIndex != -1 && now_pic_count > pc && now_pic_count < (pc + albuminfocollection[sameAlbumIndex].PhotoCount))
                            {
                                MainTimer.Start();
                                break;
                            }
                        }

                        int currentAlbumIndex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                        // An empty album with no position clears the photo index and resumes.
                        if (currentAlbumIndex != -1 && albuminfocollection[currentAlbumIndex].PhotoCount == 0 && pc == 0)
                        {
                            MainTimer.Start();
                            channel.CurrentAlbumId = ab_id;
                            this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            pic_count = now_pic_count = -1;

                            break;
                        }
                        if (pc > 0)
                        {
                            int stepBackAlbumIndex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                            // An empty album steps back one photo, so the next step lands on it.
                            if (stepBackAlbumIndex != -1 && albuminfocollection[stepBackAlbumIndex].PhotoCount == 0)
                            {
                                pc--;
                            }


                            pic_count = now_pic_count = pc;

                        }
                        else
                        {
                            // A pc of 0 or less sets both indexes to -1.
                            pic_count = now_pic_count = -1;
                        }


                        // A photo slot with an empty Id has not been loaded yet. The web loader is
                        // cancelled, or the album is remembered for when loading starts.
                        if (pic_count != -1 && photoinfocollection.Length > pic_count && photoinfocollection[pic_count].Id == string.Empty)
                        {
                            if (GetWebImageStatus != null && GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(channel.CHGUID))
                            {
                                GetWebImageStatus[channel.CHGUID] = ThreadStatus.Cancel;
                            }
                            else
                            {
                                _SpecifyAlbumId = ab_id;
                            }
                            channel.CurrentAlbumId = ab_id;
                            this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                        // The same handling applies when no index is set and the first slot is
                        // still unloaded.
                        if (pic_count == -1 && photoinfocollection.Length > 0 && photoinfocollection[0].Id == string.Empty)
                        {
                            if (GetWebImageStatus != null && GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(channel.CHGUID))
                            {
                                GetWebImageStatus[channel.CHGUID] = ThreadStatus.Cancel;
                            }
                            else
                            {
                                _SpecifyAlbumId = ab_id;
                            }
                            channel.CurrentAlbumId = ab_id;
                            this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }


                        // Past the end of the loaded list, the album is loaded again, or it is
                        // marked empty.
                        if (pc == photoinfocollection.Length)
                        {
                            if (pc >= end_index || pc < start_index)
                            {
                                // start_index and end_index collapse to pc when it falls outside
                                // the loaded range.
                                start_index = end_index = pc;

                            }


                            int pastEndAlbumIndex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                            if (pastEndAlbumIndex != -1 && albuminfocollection[pastEndAlbumIndex].PhotoCount == 0)
                            {
                                this.ShowMode |= ShowInfoStatus.SHOW_ALL_EMPTY_ALBUM;
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_SEND_ERRORCODE, DFWinMsg.SHOW_ALL_EMPTY_ALBUM, 0);
                                break;
                            }
                            // While the photo list is loading, the range resets, and ResendTimer
                            // asks again later.
                            if (GetPhotoList == null || GetPhotoList.IsAlive)
                            {
                                // A GetPhotoList that was never created takes this path as well.
                                start_index = 0;
                                end_index = 0;
                                now_pic_count = pic_count = -1;
                                _SpecifyAlbumId = (String)target;
                                if (!ResendTimer.Enabled)
                                {
                                    ResendTimer.Start();
                                }
                            }
                            else
                            {
                                // With loading finished, MSG_INIT_CHANNEL starts channel setup
                                // again.
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_INIT_CHANNEL, 0, 0);
                            }
                            break;
                        }
                        else
                        {
                            if (pc >= end_index || pc < start_index)
                            {
                                if (pc > 0)
                                {
                                    // A pc inside the loaded range leaves the range as it is.
                                    start_index = end_index = pc;
                                }
                            }
                            if (pc <= 0)
                            {
                                // A pc of 0 or less resets the range to start at 0.
                                start_index = end_index = 0;
                            }
                            channel.CurrentAlbumId = ab_id;
                            this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                            {
                                MainTimer.Stop();
                                // While playing, the next step is posted to the parent window
                                // after MainTimer stops. When paused, nothing is posted and
                                // MainTimer stays stopped.
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_CONTINUE_TO_NEXT, 0, 0);
                            }


                        }
                        // FindPluginInuse runs only at the end of the in-range path. Every other
                        // path in this case breaks earlier.
                        FindPluginInuse();
                    }

                    break;


                case UIActionMsg.MGS_CHANGE_PHOTO_API_THUMBS:
                    // target is a photo path. After slashes become backslashes and the download
                    // path is removed, its first 36 characters, the length of a hyphenated GUID,
                    // are taken as the channel GUID.
                    string filepath = (string)target;
                    //替换分割模式
                    filepath = filepath.Replace("/", @"\");
                    //删除文件目录
                    filepath = filepath.Replace(general.DownloadPath, "");
                    //取得頻道ID
                    filepath = filepath.Substring(0, 36);


                    //替换分割模式
                    string PhotoPath = (string)target;
                    PhotoPath = PhotoPath.Replace("/", @"\");

                    PhotoPath = PhotoPath.Replace(@"file:\\\", "");

                    //没有任何Album在porgress或者filepath跟channel不吻合，重新播放.
                    if (channel == null || photoinfocollection.Length == 0 ||
                        channel.CHGUID != filepath || !channel.Downloaded)
                    {
                        // The photo is remembered in _SpecifyPhotoId, playlist "0" is put in use
                        // with its downloaded flag set, and a refresh is sent for the downloaded
                        // record with that GUID.
                        _SpecifyPhotoId = (string)target;
                        foreach (PlaylistInfo pf in general.PlaylistCollection)
                        {
                            if (pf.Id == "0")
                            {
                                pf.CurrrentChannelIsDownload = true;
                                DFSM.SetPlaylistInuse(pf);
                                break;
                            }
                        }

                        foreach (ChannelInfo cf in allchannelinfo)
                        {
                            if (cf.CHGUID == filepath)
                            {
                                if (cf.Downloaded == true)
                                {
                                    SimplifyChannelInfo downloadedChannel = new SimplifyChannelInfo();
                                    downloadedChannel.CHGUID = cf.CHGUID;
                                    downloadedChannel.Downloaded = cf.Downloaded;
                                    this.SendMsgToDFTM(UIActionMsg.MSG_REFRESHSetChannels, downloadedChannel);
                                    break;
                                }
                            }
                        }

                        break;
                    }
                    MainTimer.Stop();
                    //search filepath in whole photoinfocollection
                    int photoindex = -1;
                    for (int i = 0; i < photoinfocollection.Length; i++)
                    {
                        // The match is exact on SavePath, including case.
                        if (photoinfocollection[i].SavePath == PhotoPath)
                        {
                            photoindex = i;
                            break;
                        }
                    }
                    //If we find it fail, continue to play
                    if (photoindex == -1)
                    {
                        // When the photo is not found, indexes reset to -1, playback resumes, and
                        // the empty-album code is sent.
                        now_pic_count = pic_count = -1;
                        // With photoindex -1 and a start_index of 0 or more, -1 is below the
                        // range, so both ends become -1.
                        if (photoindex >= end_index || photoindex < start_index)
                        {
                            start_index = end_index = photoindex;
                        }
                        if (!MainTimer.Enabled)
                        {
                            MainTimer.Start();
                        }
                        DigitalFrame.GeneralFunction.DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_SEND_ERRORCODE, DFWinMsg.SHOW_ALL_EMPTY_ALBUM, 0);
                        break;
                    }

                    if (photoindex >= end_index || photoindex < start_index)
                    {
                        start_index = end_index = photoindex;
                    }
                    // One photo before the found one, so the next tick shows it.
                    pic_count = now_pic_count = photoindex - 1;



                    //update channel's property
                    int albumindex = 0;
                    // The album position is found by GUID. With no match it ends at the album
                    // count.
                    foreach (AlbumInfo ai in albuminfocollection)
                    {
                        if (ai.AlbumGUID == photoinfocollection[photoindex].AlbumGUID)
                        {
                            break;
                        }
                        albumindex++;
                    }
                    // channel.CurrentAlbum and current_album take the same album position.
                    channel.CurrentAlbum = current_album = albumindex;
                    channel.CurrentAlbumId = photoinfocollection[photoindex].AlbumId;
                    this.SendMsgExToDFTM(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);

                    MainTimer.Stop();
                    if (!ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        break;
                    }
                    // While playing, the photo is shown half a second later. When paused,
                    // MainTimer stays stopped.
                    MainTimer.Interval = 500;
                    MainTimer.Start();
                    break;

                case UIActionMsg.MGS_SEND_RESOLUTION_SCREEN:

                    // Tvalue is always 0, so NO_TRANSITION is always sent.
                    double Tvalue = 0;
                    if (Tvalue > 0)
                    {
                        SendMsgExToDFTM(UIActionMsg.MSG_SEND_RESOLUTION_SCREEN, S_Resolution_Screen.TRANSITION, from, to, null, null);
                    }
                    else
                    {
                        SendMsgExToDFTM(UIActionMsg.MSG_SEND_RESOLUTION_SCREEN, S_Resolution_Screen.NO_TRANSITION, from, to, null, null);
                    }

                    break;

                case UIActionMsg.MSG_SEND_SAVE_IMAGE_PROPERTY://Send message for save place at Captured file
                    if (!CheckRunAction())
                    {
                        return result;
                    }
                    // Nothing is saved while the current album is empty.
                    if (albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId) >= 0 && albuminfocollection[albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId)].PhotoCount == 0)
                    {
                        break;
                    }
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        MainTimer.Stop();
                        // Saving adds 3 seconds to the current photo's time on screen.
                        MainTimer.Interval = 1000 * general.ImageInterval + 3000;
                        MainTimer.Start();
                    }
                    string imgPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                    // imgPath is the target folder on the desktop. CheckDirectory is called on it
                    // before the file is written.
                    imgPath = imgPath + "\\DORMETRO 2nd Window C#\\";
                    string savePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
                    // Each save gets a new GUID file name with the photo's own extension, so
                    // earlier saves are never overwritten.
                    savePath = savePath + "\\DORMETRO 2nd Window C#\\" + Guid.NewGuid().ToString() + photoinfocollection[now_pic_count].Ext;
                    DFGeneralFunction.CheckDirectory(imgPath);
                    // Bmp holds the image bytes of the photo on screen, which are read back
                    // through a memory stream.
                    System.IO.MemoryStream stmBitmap = new System.IO.MemoryStream(photoinfocollection[now_pic_count].Bmp);
                    Bitmap bitmap = new Bitmap(stmBitmap);
                    #region 图片EXIF存储
                    if (bitmap.PropertyItems != null && bitmap.PropertyItems.Length > 40)
                    {
                        // Only the first 41 EXIF property items are kept. The loop removes items
                        // from the end down to index 41. A failed removal is ignored, so the save
                        // still goes ahead.
                        for (int i = bitmap.PropertyItems.Length - 1; i > 40; i--)
                        {
                            try
                            {
                                bitmap.RemovePropertyItem(bitmap.PropertyIdList[i]);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    if (bitmap.PropertyItems != null && bitmap.PropertyItems.Length > 0)
                    {
                        try
                        {
                            // Writes the first property item back onto the bitmap. A failure here
                            // is ignored as well.
                            bitmap.SetPropertyItem(bitmap.PropertyItems[0]);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    //Save file by JPEG
                    {
                        try
                        {
                            // A failed save is swallowed, and success is still shown to the user
                            // below.
                            bitmap.Save(savePath, m_imagecodec, m_imagequality);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    // The stream is closed only after the save, because a Bitmap made from a
                    // stream needs that stream while it is in use.
                    stmBitmap.Close();
                    bitmap.Dispose();
                    #endregion // 图片EXIF存储
                    SetShowMode(ShowInfoStatus.SHOW_SAVE_IMAGE_SUCCESS, 0);
                    break;



                case UIActionMsg.MSG_AVATAR_UPDATE:

                    if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(this.ShowMode))
                    {
                        String AvatarPath = System.Environment.CurrentDirectory;
                        // The avatar image is a file in the current working directory.
                        DigitalFrame.ImageModule.ImageModule.Instance.AvatarPath = AvatarPath + "//leaves -1.png";
                        // Each call turns the avatar on or off, and only in the normal layout.
                        // Other layouts turn it off.
                        if (!avatar_flag)
                        {
                            avatar_flag = true;
                            DigitalFrame.ImageModule.ImageModule.Instance.BeginAvatar();
                        }
                        else
                        {
                            DigitalFrame.ImageModule.ImageModule.Instance.FinishAvatar();
                            avatar_flag = false;
                        }
                    }
                    else
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.FinishAvatar();
                        avatar_flag = false;
                    }
                    break;
                case UIActionMsg.MGS_CHANGE_MODE_API:
                    // When the action cannot run, the get-mode-id code is sent, with the control
                    // center as both sender and receiver, and the case ends.
                    if (!CheckRunAction())
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MGS_GET_MODE_ID_API, null, DFWinMsg.FROM_CC,
                            DFWinMsg.FROM_CC, null, null);
                        return DFResult.DFR_CC_OK;
                    }
                    if (this.albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId) >= 0 &&
                      this.albuminfocollection[this.albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId)].PhotoCount == 0)
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MGS_GET_MODE_ID_API, null, DFWinMsg.FROM_CC,
                            DFWinMsg.FROM_CC, null, null);
                        break;
                    }
                    if (this.channel == null)
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MGS_GET_MODE_ID_API, null, DFWinMsg.FROM_CC,
                        DFWinMsg.FROM_CC, null, null);
                        break;
                    }

                    if (param1 != null && (int)param1 > 0)
                    {
                        // param1 is counted from 1 and picks the photo the mode change is shown
                        // on.
                        int mode = (int)param1 - 1;
                        if (mode >= photoinfocollection.Length)
                            break;
                        if (now_pic_count != mode)
                        {
                            pic_count = now_pic_count = mode;

                        }
                    }
                    if (now_pic_count != pic_count)
                    {
                        this.pic_count = this.now_pic_count;
                    }


                    // CheckLayoutMode and FinishTransition run before the layout bits change.
                    CheckLayoutMode();



                    DigitalFrame.ImageModule.ImageModule.Instance.FinishTransition();

                    Type C = typeof(int);
                    // A target that is an int names the mode 1 to 4. Asking for the mode already
                    // shown only resumes playback.
                    if (target != null && C.IsInstanceOfType(target))
                    {
                        //如果新的Mode跟之前的Mode一樣，就不做change mode的動作
                        if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(this.ShowMode))
                        {
                            if ((int)target == 1)
                            {
                                if (!MainTimer.Enabled && ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                    MainTimer.Start();
                                break;
                            }
                            else
                            {
                                this.ShowMode &= ~ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL;
                            }
                        }
                        else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(this.ShowMode))
                        {
                            if ((int)target == 2)
                            {
                                if (!MainTimer.Enabled && ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                    MainTimer.Start();
                                break;
                            }
                            else
                            {
                                this.ShowMode &= ~ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1;
                            }
                        }
                        else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(this.ShowMode))
                        {
                            if ((int)target == 3)
                            {
                                if (!MainTimer.Enabled && ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                    MainTimer.Start();
                                break;
                            }
                            else
                            {
                                this.ShowMode &= ~ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2;
                            }
                        }
                        else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(this.ShowMode))
                        {
                            if ((int)target == 4)
                            {
                                if (!MainTimer.Enabled && ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                                    MainTimer.Start();
                                break;
                            }
                            else
                            {
                                this.ShowMode &= ~ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL;
                            }
                        }

                        //如果是改變的模式不一樣,依照AS的nowstate來判斷
                        if ((int)target == 1)
                        {
                            // Mode 1's bit is set with no channel check. PreShowMode is updated
                            // only when the channel's ImageLayout has the mode 2 bit.
                            if (this.channel != null && ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(this.channel.ImageLayout))
                            {
                                PreShowMode = ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL;
                            }
                            this.ShowMode |= ShowInfoStatus.SHOW_MODE1_LAYOUT_NORMAL;
                        }
                        else if ((int)target == 2 && ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(this.channel.ImageLayout))
                        {
                            this.ShowMode |= ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1;
                            PreShowMode = ShowInfoStatus.SHOW_MODE2_LAYOUT_1X1;
                        }
                        else if ((int)target == 3 && ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(this.channel.ImageLayout))
                        {
                            this.ShowMode |= ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2;
                            PreShowMode = ShowInfoStatus.SHOW_MODE3_LAYOUT_1X2;
                        }
                        else if ((int)target == 4 && ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(this.channel.ImageLayout))
                        {
                            this.ShowMode |= ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL;
                            PreShowMode = ShowInfoStatus.SHOW_MODE4_LAYOUT_HORIZONTAL;
                        }

                        // The chosen layout is stored in general in memory. Nothing is saved in
                        // this case.
                        this.general.ShowMode = PreShowMode;

                        this.MainTimer.Stop();
                        this.ChangeModeTimer.Stop();
                        if (this.PluginInuse != null)
                        {
                            this.PluginInuse.ChangeModeNumber();

                        }

                        this.ChangeModeTimer.Start();
                        break;
                    }
                    else
                    {
                        this.MainTimer.Stop();
                        this.ChangeModeTimer.Stop();
                        if (this.PluginInuse != null)
                        {
                            this.PluginInuse.ChangeModeNumber();

                        }

                        // With a target that is not an int, FindNextShowMode picks the mode, and
                        // PreShowMode is read after it.
                        this.FindNextShowMode();
                        this.general.ShowMode = PreShowMode;
                        this.ChangeModeTimer.Start();
                    }
                    break;
                case UIActionMsg.MGS_GET_MODE_ID_API:
                    // modeid is 1 to 4 for the four layouts and 0 when none of the layout bits is
                    // set.
                    int modeid = 0;
                    if (ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(this.ShowMode))
                    {
                        modeid = 1;
                    }
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(this.ShowMode))
                    {
                        modeid = 2;
                    }
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(this.ShowMode))
                    {
                        modeid = 3;
                    }
                    else if (ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(this.ShowMode))
                    {
                        modeid = 4;
                    }
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_MODE_ID_API, modeid, DFWinMsg.FROM_CC,
                        DFWinMsg.FROM_UI, null, null);

                    break;

                case UIActionMsg.MGS_CHANGE_LAYOUT:
                    SetShowMode(ShowInfoStatus.SHOW_CHANGE_LAYOUT, 0);
                    break;

                #region Playlist manager
                case UIActionMsg.MSG_ADD_PLAYLIST:

                    this.DFSM.AddPlaylist((PlaylistInfo)target);


                    break;

                case UIActionMsg.MSG_DELETE_PLAYLIST:

                    for (int i = 0; i < general.PlaylistCollection.Count; i++)
                    {
                        // Deleting the playlist in use stops playback and clears the channel
                        // before the delete.
                        if ((target as PlaylistInfo).Inuse && (target as PlaylistInfo).Id == general.PlaylistCollection[i].Id)
                        {
                            DeleteThread();
                            channel = null;
                            CheckChannelStatus();
                            this.SendMsgExToDFTM(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            // The stop is both sent out and run here, so playback pauses before
                            // the playlist is deleted.
                            this.SendMsg(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, null, null);

                        }
                    }
                    this.DFSM.DeletePlaylist((PlaylistInfo)target);


                    break;

                case UIActionMsg.MSG_MODIFY_PLAYLIST:


                    this.DFSM.UpdatePlaylist((PlaylistInfo)target);
                    PlaylistInfo modifyplaylist = (PlaylistInfo)target;
                    // Nothing more happens unless the playlist is in use and its current channel
                    // is no longer listed in it.
                    if (!modifyplaylist.Inuse || modifyplaylist.Channel_Ids.Contains(modifyplaylist.Current_Channel_Id))
                    {
                        break;
                    }
                    ChannelInfoCollection sortcollection = new ChannelInfoCollection();
                    allchannelinfo.CopyTo(sortcollection);
                    sortcollection.SortByChannelName();


                    break;

                case UIActionMsg.MSG_GET_PULGIN_INFO:
                    // The whole Plugins table is sent. It is keyed by plugin GUID, as the lookups
                    // in this file read it.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_PULGIN_INFO, Plugins, from, to, null, null);

                    break;
                case UIActionMsg.MSG_PLUGIN_SETTING:
                    Hashtable settingRequest = (Hashtable)target;
                    DFPlugin settingPlugin = settingRequest["plugin"] as DFPlugin;
                    // target holds "plugin" and "point". The point gives the screen position where
                    // the plugin shows its settings.
                    System.Windows.Point settingPoint = (System.Windows.Point)settingRequest["point"];
                    settingPlugin.Show(null, general.Language, settingPoint.X, settingPoint.Y);

                    break;
                case UIActionMsg.MSG_PLUGIN_READYCHANNELSETTING:
                    Hashtable readyRequest = (Hashtable)target;
                    ChannelInfo readyinfo = readyRequest["ChannelInfo"] as ChannelInfo;
                    System.Windows.Point point = (System.Windows.Point)readyRequest["point"];
                    // Plugins is reloaded from the plugin module before the lookup, replacing the
                    // table the other cases read.
                    Plugins = DigitalFrame.HostPluginModule.DFPluginModule.Instance.GetAllPlugIn();
                    foreach (DictionaryEntry DE in Plugins)
                    {
                        if ((string)DE.Key == readyinfo.PluginGUID)
                        {
                            DFPlugin readyPlugin = (DFPlugin)DE.Value;
                            // Only the plugin whose key equals the channel's PluginGUID is shown,
                            // with the channel passed in.
                            readyPlugin.Show(readyinfo, general.Language, point.X, point.Y);
                            break;
                        }
                    }

                    break;
                case UIActionMsg.MSG_PLUGIN_NEWCHANNELINFO:
                    Hashtable newChannelRequest = (Hashtable)target;
                    ChannelInfo checkedChannel = new ChannelInfo();
                    string checkedAlbumId = string.Empty;

                    foreach (DictionaryEntry p in newChannelRequest)
                    {
                        checkedChannel = (ChannelInfo)p.Key;
                        checkedAlbumId = p.Value as string;
                    }
                    // ChangeCheckedAlbum updates checkedChannel by ref with the chosen album id.
                    DFSM.ChangeCheckedAlbum(ref checkedChannel, checkedAlbumId);
                    // Replaces the playing channel when its album choice changes. channel must not
                    // be null here.
                    if (checkedChannel.Id == channel.Id)
                    {
                        channel = checkedChannel;
                    }

                    break;
                case UIActionMsg.MSG_CHANGE_PLAYLIST:
                    PlaylistInfo playlistinfo = (PlaylistInfo)target;
                    DFSM.SetPlaylistInuse(playlistinfo);
                    break;

                case UIActionMsg.MSG_INIT_SETTING:
                    // The settings are reloaded with the live size restored, and then the playlist
                    // whose Id equals target is put in use.
                    DFSM.GetGeneralSetting(ref general);
                    general.Size = general_size;
                    foreach (PlaylistInfo pf in general.PlaylistCollection)
                    {
                        if (pf.Id == (String)target)
                        {
                            DFSM.SetPlaylistInuse(pf);
                            break;
                        }
                    }
                    // Only task-manager callers make the settings go back to the UI.
                    if (from.ToString() == DFWinMsg.DFTaskMgr + "")
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_GENERAL_SETTING, general, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    }
                    break;

                case UIActionMsg.MSG_GET_PHOTOS_FROM_SERVER:
                    Hashtable photoser = new Hashtable();
                    string serpath = (string)target;
                    List<string> photosfromser = DigitalFrame.GeneralFunction.DFGeneralFunction.SearchFirstFile(general.DownloadPath + serpath);
                    FileStream photofs = null;
                    System.Drawing.Image _img = null;

                    try
                    {
                        // Only the first file is read. The thumbnail is 100x100 cropped to a
                        // square, or null if reading fails.
                        photofs = new FileStream(photosfromser[0], FileMode.Open, FileAccess.Read, FileShare.Read);
                        _img = System.Drawing.Image.FromStream(photofs, false, false);
                    }
                    catch (Exception)
                    {

                    }
                    // A failed read leaves _img null, and null is still sent as the preview for
                    // the path.
                    if (_img != null)
                    {
                        _img = DigitalFrame.ImageModule.ImageModule.ScaleImagedown(_img, new System.Windows.Size(100, 100));
                        _img = DigitalFrame.ImageModule.ImageModule.ClipImage2Square(_img);
                    }
                    photoser.Add(serpath, _img);
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_SET_PREVIEW_IMAGE, photoser, from, to, null, null);
                    // The stream is closed after the preview is sent.
                    if (photofs != null)
                        photofs.Dispose();
                    break;
                case UIActionMsg.MSG_GET_REVERSE_PHOTOS_FROM_SERVER:
                    String serpath1 = target as string;
                    List<String> photosfromser1 = DigitalFrame.GeneralFunction.DFGeneralFunction.SearchFirstFile(serpath1);
                    System.Drawing.Image _img1 = null;
                    // Sends the first image that can be read among the first six, then returns. If
                    // none can be read, it sends null once.
                    for (int i = 0; i < photosfromser1.Count; i++)
                    {
                        if (i > 5)
                        {
                            break;
                        }
                        try
                        {
                            FileStream photofs1 = new FileStream(photosfromser1[i], FileMode.Open, FileAccess.Read, FileShare.Read);
                            _img1 = System.Drawing.Image.FromStream(photofs1, false, false);
                            _img1 = DigitalFrame.ImageModule.ImageModule.ScaleImagedown(_img1, new System.Windows.Size(100, 100));
                            _img1 = DigitalFrame.ImageModule.ImageModule.ClipImage2Square(_img1);

                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_SET_PREVIEW_IMAGE_TIMEOUT, _img1, from, to, null, null);
                        }
                        catch
                        {
                            continue;
                        }
                        return result;
                    }
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_SET_PREVIEW_IMAGE_TIMEOUT, _img1, from, to, null, null);
                    break;
                case UIActionMsg.MSG_GET_PLAYLIST_SEQUENCE:
                    // The settings are reloaded before the playlist order is sent with the
                    // caller's routing.
                    DFSM.GetGeneralSetting(ref general);
                    general.Size = general_size;
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_PLAYLIST_SEQUENCE, general.PlaylistCollection, from, to, param1, param2);
                    break;
                #endregion // Playlist manger

                #region Device

                case UIActionMsg.MSG_INIT_CHANGE_SHOW_MODE_VALUE:
                    this.SendMsgExToDFTM(UIActionMsg.MSG_INIT_CHANGE_SHOW_MODE_VALUE, null, DFWinMsg.FROM_CC,
                    DFWinMsg.DFTaskMgr, null, null);
                    Console.WriteLine("abcde");
                    break;

                case UIActionMsg.MSG_SEND_DEVICE_LIST:
                    List<DeviceInfo> devices = (List<DeviceInfo>)target;
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_DEVICE_LIST, devices, DFWinMsg.FROM_UI, null, null, null);
                    break;

                case UIActionMsg.MSD_ADD_STRING_SHOW:
                    string PushMsgNotificationS = (string)target;
                    SendMsgExToDFTM(UIActionMsg.MSD_ADD_STRING_SHOW, PushMsgNotificationS, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                    break;

                case UIActionMsg.MSG_RENAME_DEVICE:
                    DeviceInfo rinfo = (DeviceInfo)target;
                    // isfound records whether the device was already in ProvenceID.
                    bool isfound = false;
                    // An empty name is ignored. A device that is not known yet is added with this
                    // name.
                    if (rinfo.DeviceName == null || rinfo.DeviceName == string.Empty)
                    {
                        break;
                    }
                    foreach (Hashtable device in general.ProvenceID)
                    {
                        // A device matches on both its Type and its GUID.
                        if ((string)device["Type"] == rinfo.DeviceType && (string)device["GUID"] == rinfo.DeviceID)
                        {
                            device["Name"] = rinfo.DeviceName;
                            isfound = true;
                            // The settings are saved inside the loop, right after the rename.
                            DFSM.SetGeneralSetting(general);
                            break;
                        }
                    }
                    if (!isfound)
                    {
                        Hashtable newdevice = new Hashtable();
                        newdevice.Add("Type", rinfo.DeviceType);
                        newdevice.Add("GUID", rinfo.DeviceID);
                        newdevice.Add("Name", rinfo.DeviceName);
                        general.ProvenceID.Add(newdevice);
                        DFSM.SetGeneralSetting(general);
                    }
                    // The UI is told of the rename whenever the name is not empty, whether the
                    // device was renamed or added.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_RENAME_DEVICE, rinfo, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        // While playing, the task manager is told to continue.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CONTINUE_PLAY, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                    }
                    break;

                case UIActionMsg.MSD_DEL_STRING_SHOW:
                    string PushMsgNotificationD = (string)target;
                    SendMsgExToDFTM(UIActionMsg.MSD_DEL_STRING_SHOW, PushMsgNotificationD, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                    break;

                case UIActionMsg.MSG_GET_WIFI_NUMBER:

                    string WiFiNum = (string)target;
                    // The task manager is told first. Then the device with that GUID is removed
                    // and the settings saved, even when nothing was removed.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_GET_WIFI_NUMBER, WiFiNum, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                    // Removes the device with that GUID and saves the settings.
                    for (int k = 0; k < general.ProvenceID.Count; k++)
                    {
                        // The first device with that GUID is removed, whatever its type.
                        if (WiFiNum == (string)general.ProvenceID[k]["GUID"])
                        {
                            general.ProvenceID.RemoveAt(k);
                            break;
                        }
                    }
                    DFSM.SetGeneralSetting(general);
                    break;

                #endregion // Device

                #region Playlist & channel info

                // The server asks first that what it selects next be checked for something to play.
                case SettingMsg.MSG_CHECK_PLAYING:
                    CheckPlaying = true;
                    break;

                // A frame's SET Playing with a category only plays the category.
                case UIActionMsg.MSG_PLAY_PLAYLIST:
                case UIActionMsg.MSG_SELECT_PLAYLIST:
                    // target is a playlist id string. selectplaylist stays a blank PlaylistInfo
                    // when no id matches.
                    string playlistid = (string)target;
                    PlaylistInfo selectplaylist = new PlaylistInfo();
                    foreach (PlaylistInfo pli in general.PlaylistCollection)
                    {
                        if (pli.Id == playlistid)
                        {
                            selectplaylist = pli;
                            break;
                        }
                    }
                    // An unknown playlist id gets an error code and nothing else.
                    if (selectplaylist.Id == "" || selectplaylist.Id == null)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_SEND_ERRORCODE, DFWinMsg.NOT_EXIST_CHANNEL_IN_PLAYLIST, 0);
                        return 0;
                    }
                    // Choosing the playlist already in use changes nothing.
                    if (selectplaylist.Inuse)
                    {
                        break;
                    }
                    // The playlist is put in use before the channel checks below.
                    DFSM.SetPlaylistInuse(selectplaylist);
                    // If playback waits on this playlist and it has no stored channels, the
                    // empty-playlist error is sent and playback is paused.
                    if (CheckPlaying)
                    {
                        bool havechannel = false;
                        foreach (string chid in selectplaylist.Channel_Ids)
                        {
                            foreach (ChannelInfo chi in allchannelinfo)
                            {
                                // A playlist counts as playable only when it lists at least one
                                // stored record.
                                if (chi.CHGUID == chid && !chi.Downloaded)
                                {
                                    havechannel = true;
                                    break;
                                }
                            }
                            if (havechannel)
                            {
                                break;
                            }
                        }
                        if (!havechannel)
                        {
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_SEND_ERRORCODE, DFWinMsg.EMPTY_PLAYLIST, 0);
                            this.SendMsgExToDFTM(UIActionMsg.MSG_RESUME_PAUSE_ACTION, 0, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                            {
                                this.SendMsgExToDFTM(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                                this.SendMsg(UIActionMsg.MSG_STOP_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, null, null);
                            }
                            CheckPlaying = false;
                            return result;
                        }
                        CheckPlaying = false;
                    }
                    ChannelInfo firstchannel = null;
                    // firstchannel is the first stored record, in allchannelinfo order, whose GUID
                    // the playlist lists.
                    foreach (ChannelInfo chi in allchannelinfo)
                    {
                        if (selectplaylist.Channel_Ids.Contains(chi.CHGUID) && !chi.Downloaded)
                        {
                            firstchannel = chi;
                            break;
                        }
                    }
                    if (ShowInfoStatus.Instance.IS_SHOW_PAUSE(ShowMode))
                    {
                        // A paused frame resumes before the new playlist plays.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CONTINUE_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        this.SendMsg(UIActionMsg.MSG_CONTINUE_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, null, null);
                    }
                    if (from.ToString() == DFWinMsg.DFTaskMgr + "")
                    {
                        // Task-manager callers make the new settings go to the UI.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_GENERAL_SETTING, general, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    }
                    // Playback starts on the first stored channel of the playlist, taken in
                    // allchannelinfo order.
                    if (firstchannel != null)
                    {
                        SimplifyChannelInfo firstinfo = new SimplifyChannelInfo();
                        firstinfo.CHGUID = firstchannel.CHGUID;
                        firstinfo.Downloaded = firstchannel.Downloaded;
                        // The refresh case performs the switch. target carries the GUID and the
                        // Downloaded flag.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_REFRESHSetChannels, firstinfo, DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, 0, 0);
                        break;
                    }
                    // A playlist with no stored channel stops the threads and shows the empty
                    // state.
                    DeleteThread();
                    CheckChannelStatus();
                    break;

                case UIActionMsg.MSG_GET_NOW_PLAY_INFO:
                    DFSM.GetGeneralSetting(ref general);
                    general.Size = general_size;
                    PlaylistInfo inuseplaylist = general.PlaylistCollection.SearchPlayListInuse();
                    Hashtable nowplay = new Hashtable();
                    if (inuseplaylist != null && inuseplaylist.Id != null)
                    {
                        nowplay.Add("PlaylistID", inuseplaylist.Id);
                        // Playlist "0" is reported with the localized all-channels name from the
                        // resources.
                        if (inuseplaylist.Id == "0")
                        {
                            nowplay.Add("PlaylistName", DigitalFrame.Properties.Resources.AllChannels);
                        }
                        else
                        {
                            nowplay.Add("PlaylistName", inuseplaylist.Name);
                        }
                    }
                    else
                    {
                        nowplay.Add("PlaylistID", "");
                        nowplay.Add("PlaylistName", "");
                    }
                    if (channel != null)
                    {
                        // Downloaded channels are reported with the "DORMETRODownloadedChannel"
                        // prefix, so a later select picks the same entry.
                        if (inuseplaylist.CurrrentChannelIsDownload)
                        {
                            nowplay.Add("ChannelID", "DORMETRODownloadedChannel" + channel.CHGUID);
                            nowplay.Add("ChannelName", channel.Name);
                        }
                        else
                        {
                            nowplay.Add("ChannelID", channel.CHGUID);
                            nowplay.Add("ChannelName", channel.Name);
                        }
                        // With no album chosen, the album id is reported as "0" with an empty
                        // name.
                        if (channel.CurrentAlbumId == null || channel.CurrentAlbumId == string.Empty)
                        {
                            nowplay.Add("AlbumID", "0");
                            nowplay.Add("AlbumName", "");
                        }
                        else
                        {
                            nowplay.Add("AlbumID", channel.CurrentAlbumId);
                            int nowalbumindex = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                            if (nowalbumindex != -1)
                            {
                                nowplay.Add("AlbumName", albuminfocollection[nowalbumindex].Title);
                            }
                            else
                            {
                                nowplay.Add("AlbumName", "");
                            }
                        }
                    }
                    // to and param1 are passed through as the routing for the reply.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_NOW_PLAY_INFO, nowplay, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, to, param1);
                    break;

                case UIActionMsg.MSG_GET_CHANNEL_SOURCE_INFO:
                    string channelmsgid = "";
                    SimplifyChannelInfoCollection sourcechannels = new SimplifyChannelInfoCollection();
                    // target is a single-entry hashtable of message id to the channels to
                    // describe.
                    foreach (DictionaryEntry DE in (Hashtable)target)
                    {
                        channelmsgid = (string)DE.Key;
                        sourcechannels = (SimplifyChannelInfoCollection)DE.Value;
                    }
                    int sourcecount = 0;
                    DFXMLModule.Instance.ChannelFileName = general.DownloadPath + "channels.xml";
                    List<XMLChannelInfo> sourcexml = new List<XMLChannelInfo>();
                    // An unreadable channels.xml leaves sourcexml empty, so no mode numbers are
                    // filled in.
                    try
                    {
                        sourcexml = DFXMLModule.Instance.GetChannelCollection();
                    }
                    catch (Exception)
                    {
                    }
                    for (int k = 0; k < sourcechannels.Count; k++)
                    {
                        // Plugin GUIDs are trimmed before lookup. Channels without a plugin have
                        // source "Unknown".
                        if (sourcechannels[k].PluginGUID != null && Plugins.ContainsKey(sourcechannels[k].PluginGUID.Trim()))
                        {
                            // GetPluginName is asked for the name in the settings language.
                            sourcechannels[k].Source = ((DFPlugin)Plugins[sourcechannels[k].PluginGUID.Trim()]).GetPluginName(general.Language);
                        }
                        else
                        {
                            sourcechannels[k].Source = "Unknown";
                        }
                        foreach (XMLChannelInfo sourceitem in sourcexml)
                        {
                            // Missing mode numbers are reported as "0".
                            if (sourcechannels[k].CHGUID == sourceitem.id && sourceitem.modenumber != "")
                            {
                                // ModeNumber is a string on SimplifyChannelInfo and is copied from
                                // the XML as text.
                                sourcechannels[k].ModeNumber = sourceitem.modenumber;
                                break;
                            }
                            if (sourcechannels[k].CHGUID == sourceitem.id && (sourceitem.modenumber == null || sourceitem.modenumber == ""))
                            {
                                sourcechannels[k].ModeNumber = "0";
                                break;
                            }
                        }
                    }
                    this.SendMsgExToDFTM(UIActionMsg.MSG_GET_CHANNEL_SOURCE_INFO, sourcechannels, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, channelmsgid, sourcecount.ToString());
                    break;

                case UIActionMsg.MSG_SEND_PHOTO_INFO:
                    string photomsg1 = (string)param1;
                    string photomsg2 = (string)param2;
                    // SendPhotoComplete is set true on every photo-info message.
                    if (!SendPhotoComplete)
                    {
                        SendPhotoComplete = true;
                    }
                    if (target == null)
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_PHOTO_INFO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, photomsg1, photomsg2);
                        break;
                    }
                    // target is forwarded as a string, with param1 and param2 passed on.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_PHOTO_INFO, (string)target, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, photomsg1, photomsg2);
                    break;

                case UIActionMsg.MSG_SEND_CHANNEL_NAME_TO_HW:
                    // MainTimer stops while the title is sent. It restarts after 3 seconds only
                    // when a channel exists.
                    MainTimer.Stop();
                    string channeltitle = "";
                    if (channel != null)
                    {
                        channeltitle = GetPlayingChannelTitle();
                    }
                    if (channel == null)
                    {
                        // With no channel, the previous show status and an empty title are sent.
                        GetSendHWmsgThread(PreviousShowStatus, "");
                        break;
                    }
                    // The value 64 is passed as the status, with the title, as in the image case
                    // below.
                    GetSendHWmsgThread(64, channeltitle);
                    showLoadingIcon = true;
                    // SendShowLoadingIconToDeviceTimer is restarted after showLoadingIcon is set.
                    SendShowLoadingIconToDeviceTimer.Stop();
                    SendShowLoadingIconToDeviceTimer.Start();
                    MainTimer.Interval = 3000;
                    MainTimer.Start();
                    break;

                case UIActionMsg.MSG_SEND_IMAGE_TO_HW:
                    // With a channel but no photo, the channel title is sent instead of an image.
                    if (channel != null && (now_pic_count < 0 || end_index == 0))
                    {
                        GetSendHWmsgThread(64, GetPlayingChannelTitle());
                        break;
                    }
                    if (channel == null)
                    {
                        GetSendHWmsgThread(PreviousShowStatus, "");
                        break;
                    }
                    if (now_pic_count < 0 || end_index <= 0)
                    {
                        break;
                    }
                    // A clone of the photo on screen is handed to GetSendHWImageThread.
                    GetSendHWImageThread(photoinfocollection[now_pic_count].Clone());
                    break;

                #endregion // Playlist & channel info

                case UIActionMsg.MSG_GET_CHANNELS_LONG_INFO:
                    // Each downloaded record's folder size is measured and reported with the
                    // settings.
                    Hashtable longInfo = new Hashtable();
                    DFSM.GetGeneralSetting(ref general);
                    general.Size = general_size;
                    SimplifyChannelInfoCollection downloadedChannels = new SimplifyChannelInfoCollection();
                    foreach (ChannelInfo ici in allchannelinfo)
                    {
                        if (ici.Downloaded == true)
                        {
                            // The shared size counter is reset before each folder is measured.
                            DigitalFrame.GeneralFunction.DFGeneralFunction.DirPathSize = 0;
                            System.IO.DirectoryInfo channelFolder = new System.IO.DirectoryInfo(general.DownloadPath + ici.CHGUID);

                            // The size is stored as text on the allchannelinfo record itself.
                            ici.Size = DigitalFrame.GeneralFunction.DFGeneralFunction.getDirectorySize(channelFolder).ToString();
                            SimplifyChannelInfo li = new SimplifyChannelInfo();
                            li.CHGUID = ici.CHGUID;
                            li.Description = ici.Description;
                            li.Downloaded = ici.Downloaded;
                            li.Name = ici.Name;
                            li.Size = ici.Size;

                            downloadedChannels.Add(li);
                        }
                    }
                    // The reply hashtable maps the channel list to the settings.
                    longInfo.Add(downloadedChannels, general);
                    SendMsgExToDFTM(UIActionMsg.MSG_SEND_GET_CHANNELS_LONG_INFO, longInfo, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, param1, param2);

                    break;

                #region Sync

                case UIActionMsg.MSG_SEND_SYNC_STATUS:
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_SYNC_STATUS, param1, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    break;

                case UIActionMsg.MSG_SYNC_START:
                    // Sync messages go both ways. From the task manager, param1 goes to the UI.
                    // From anywhere else, target goes to the task manager as param1.
                    if (from.ToString() == DFWinMsg.DFTaskMgr + "")
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SYNC_START, param1, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        break;
                    }
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SYNC_START, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, (string)target, null);
                    break;

                case UIActionMsg.MSG_SYNC_PROGRESS:
                    if (from.ToString() == DFWinMsg.DFTaskMgr + "")
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SYNC_PROGRESS, param1, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        break;
                    }
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SYNC_PROGRESS, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, (string)target, null);
                    break;

                case UIActionMsg.MSG_SYNC_FINISH:
                    if (from.ToString() == DFWinMsg.DFTaskMgr + "")
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SYNC_FINISH, param1, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        break;
                    }
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SYNC_FINISH, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, (string)target, null);
                    break;

                #endregion // Sync

                case UIActionMsg.MSG_MODIFY_XMLALBUMINFO:
                    ChannelInfo xmlchannel = new ChannelInfo();
                    AlbumInfo xmlalbum = new AlbumInfo();
                    foreach (DictionaryEntry DE in (Hashtable)target)
                    {
                        xmlchannel = (ChannelInfo)DE.Key;
                        xmlalbum = (AlbumInfo)DE.Value;
                    }
                    // target is a single-entry hashtable of channel to album. DFSM writes the
                    // album change.
                    DFSM.ModifyXMLAlbumInfo(xmlchannel, xmlalbum);
                    break;

                #region Role From UI WIFI SETTING

                case UIActionMsg.MSG_CONNECT_SERVER:
                    #region Local WIFI
                    // param1 is the device GUID and param2 its type.
                    string smid = (string)param1;
                    string stype = (string)param2;
                    DeviceInfo sinfo = new DeviceInfo();

                    for (int i = 0; i < general.ProvenceID.Count; i++)
                    {
                        if (smid == (String)general.ProvenceID[i]["GUID"] && stype == (String)general.ProvenceID[i]["Type"])
                        {

                            // The matching device is removed from ProvenceID, the settings are
                            // saved and the UI is told with a DeviceInfo holding the type and
                            // GUID. Nothing is sent when no device matches.
                            general.ProvenceID.RemoveAt(i);
                            sinfo.DeviceType = stype;
                            sinfo.DeviceID = smid;
                            DFSM.SetGeneralSetting(general);
                            this.SendMsgExToDFTM(UIActionMsg.MSG_CONNECT_SERVER, sinfo, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                    }
                    #endregion // Local WIFI
                    break;
                case UIActionMsg.MSG_CNNECT_SERVER_NO:
                    this.SendMsgExToDFTM(UIActionMsg.MSG_CNNECT_SERVER_NO, (DeviceInfo)target, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, null, null);
                    break;


                #region Global WIFI SETTING
                case UIActionMsg.MSG_POWER_DOWN:

                    // Playback resumes before power-down, so the channel refresh below finds the
                    // play state.
                    if (ShowInfoStatus.Instance.IS_SHOW_PAUSE(ShowMode))
                    {
                        this.ShowMode = this.ShowMode | ShowInfoStatus.SHOW_PLAY_PROGRESSBAR;
                        this.ShowMode = this.ShowMode & ~ShowInfoStatus.SHOW_PAUSE_PROGRESSBAR;
                        this.SendMsgExToDFTM(UIActionMsg.MSG_CONTINUE_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                        this.SendMsg(UIActionMsg.MSG_CONTINUE_NEXT_PHOTO, null, DFWinMsg.FROM_CC, DFWinMsg.FROM_CC, null, null);
                    }

                    // CheckRunAction runs after the resume, so a frame that cannot run has still
                    // been set back to play.
                    if (!CheckRunAction())
                    {
                        return DFResult.DFR_CC_OK;
                    }

                    this.MainTimer.Stop();
                    if (channel == null)
                    {
                        break;
                    }
                    SimplifyChannelInfo reloadChannel = new SimplifyChannelInfo();
                    reloadChannel.CHGUID = channel.CHGUID;
                    reloadChannel.Downloaded = channel.Downloaded;
                    // The channel is cleared before the refresh, so the same channel loads again
                    // from the start.
                    channel = null;

                    // With channel null, the refresh case does not take its same-channel shortcut
                    // and loads the record in full.
                    this.SendMsgToDFTM(UIActionMsg.MSG_REFRESHSetChannels, reloadChannel);
                    break;


                case UIActionMsg.MSG_ROTATE:
                    // The layout flips between "0" and "90".
                    if (DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle == "90")
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle = "0";
                    }
                    else
                    {
                        DigitalFrame.ImageModule.ImageModule.Instance.LayoutAngle = "90";
                    }
                    // The fog overlay is shown on a black brush with the EXIF time hidden, and
                    // then BeginMessage starts the on-screen message.
                    DigitalFrame.ImageModule.ImageModule.Instance.FogBg = System.Windows.Media.Brushes.Black;
                    DigitalFrame.ImageModule.ImageModule.Instance.FogVisibility = System.Windows.Visibility.Visible;
                    DigitalFrame.ImageModule.ImageModule.Instance.EXIFTimeVisibility = System.Windows.Visibility.Hidden;
                    DigitalFrame.ImageModule.ImageModule.Instance.BeginMessage();
                    break;


                case UIActionMsg.MGS_HDD_MOVE_NEXT_PHOTO_FROM_WIFI:

                    // param2 is a photo number as text. "0" or null skips the jump.
                    if (param2 != null && (string)param2 != "0")
                    {

                        string wifiindex = (string)param2;
                        int wifinext = 0;
                        // A value that is not a number, or is negative, becomes -1 and is ignored.
                        bool isWifiNumber = Int32.TryParse(wifiindex, out wifinext);
                        if (isWifiNumber == false)
                        {
                            wifinext = -1;

                        }
                        if (wifinext < 0)
                        {
                            wifinext = -1;
                        }
                        // param2 is counted from 1. A jump is only made when it is within the list
                        // and differs from the current photo.
                        if (wifinext != -1 && wifinext < photoinfocollection.Length && wifinext > 0)
                        {
                            if (now_pic_count != (wifinext - 1))
                            {
                                // Example: param2 "4" sets both indexes to 3 and posts a continue
                                // to the parent window.
                                pic_count = now_pic_count = wifinext - 1;
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, DFWinMsg.MSG_CONTINUE_TO_NEXT, 0, 0);
                                break;
                            }
                        }
                    }

                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        MainTimer.Stop();
                        // Otherwise 3 more seconds are added before the next photo.
                        MainTimer.Interval = 1000 * general.ImageInterval + 3000;
                        MainTimer.Start();
                    }
                    break;

                #endregion // Global WIFI SETTING

                #endregion // Role From UI WIFI SETTING

                case UIActionMsg.MSG_SEND_CAPTURE_COMPLETE:
                    SendPhotoComplete = true;
                    break;
                case UIActionMsg.MGS_CHANGE_ALBUM_DATA_API_FOR_INDICATOR:
                    String indicator = String.Empty;
                    String album_id = String.Empty;
                    foreach (DictionaryEntry dd in (Hashtable)target)
                    {
                        indicator = (String)dd.Key;
                        album_id = (String)dd.Value;
                    }
                    // The hashtable's key and value go to the task manager as param1 and param2.
                    this.SendMsgExToDFTM(UIActionMsg.MGS_CHANGE_ALBUM_DATA_API_FOR_INDICATOR, null, DFWinMsg.FROM_CC,
                    DFWinMsg.DFTaskMgr, indicator, album_id);
                    break;
                case UIActionMsg.MGS_CHANGE_PHOTO_DATA_API_FOR_INDICATOR:
                    String photoindicator = String.Empty;
                    String photo_id = String.Empty;
                    foreach (DictionaryEntry dd in (Hashtable)target)
                    {
                        photoindicator = (String)dd.Key;
                        photo_id = (String)dd.Value;
                    }
                    this.SendMsgExToDFTM(UIActionMsg.MGS_CHANGE_PHOTO_DATA_API_FOR_INDICATOR, null, DFWinMsg.FROM_CC,
                    DFWinMsg.DFTaskMgr, photoindicator, photo_id);
                    break;

                #region Card

                case UIActionMsg.MSG_COPY_CARD_DATA:
                    // target holds DEVICEGUID, SOURCECARDNAME and DESTINATIONCARDNAME. The
                    // destination is sent as target, and the device GUID and source as param1 and
                    // param2.
                    string deviceguid = (string)(target as Hashtable)["DEVICEGUID"];
                    string sourcecard = (string)(target as Hashtable)["SOURCECARDNAME"];
                    string destcard = (string)(target as Hashtable)["DESTINATIONCARDNAME"];
                    this.SendMsgExToDFTM(UIActionMsg.MSG_COPY_CARD_DATA, destcard, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, deviceguid, sourcecard);
                    break;
                case UIActionMsg.MSG_FORMAT_CARD:
                    // The card commands here pass target, a string, to the task manager as param1.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_FORMAT_CARD, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, (string)target, null);
                    break;
                case UIActionMsg.MSG_EJECT_CARD:
                    this.SendMsgExToDFTM(UIActionMsg.MSG_EJECT_CARD, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, (string)target, null);
                    break;
                case UIActionMsg.MSG_GET_CARD_SPACE:
                    this.SendMsgExToDFTM(UIActionMsg.MSG_GET_CARD_SPACE, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, (string)target, null);
                    break;
                case UIActionMsg.MSG_SEND_FIRMWARE_STATUS:
                    // The status in param1 is passed to the UI as target.
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_FIRMWARE_STATUS, param1, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    break;
                case UIActionMsg.MSG_BACKUP_CARD:
                    this.SendMsgExToDFTM(UIActionMsg.MSG_BACKUP_CARD, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, (string)target, null);
                    break;
                case UIActionMsg.MSG_RESTORE_CARD:
                    this.SendMsgExToDFTM(UIActionMsg.MSG_RESTORE_CARD, null, DFWinMsg.FROM_CC, DFWinMsg.DFTaskMgr, (string)target, null);
                    break;
                case UIActionMsg.MSG_SEND_NETWORK_STATUS:
                    this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_NETWORK_STATUS, param1, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    break;

                #endregion // Card

                #region 匯出匯入頻道

                case UIActionMsg.MSG_EXPORT_CHANNEL_XML:
                    // Any exception during export sends the error result to the UI.
                    try
                    {
                        List<XMLChannelInfo> exportlist = new List<XMLChannelInfo>();
                        Hashtable exportinfo = target as Hashtable;
                        // exporttype stays "0" when no TYPE key is present.
                        string exporttype = "0";
                        List<PlaylistInfo> exportgroups = new List<PlaylistInfo>();
                        List<SimplifyChannelInfo> exportchannels = new List<SimplifyChannelInfo>();
                        List<ChannelInfo> exportinfos = new List<ChannelInfo>();
                        string exportpath = string.Empty;
                        // All four keys (TYPE, PATH, CHANNEL, GROUP) are expected, so a table with
                        // fewer entries is rejected at once.
                        if (exportinfo == null || exportinfo.Count < 4)
                        {
                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_ERROR, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                        if (exportinfo.ContainsKey("TYPE"))
                        {
                            exporttype = exportinfo["TYPE"] as string;
                        }
                        if (exportinfo.ContainsKey("PATH"))
                        {
                            exportpath = exportinfo["PATH"] as string;
                        }
                        if (exportinfo.ContainsKey("CHANNEL"))
                        {
                            exportchannels = exportinfo["CHANNEL"] as List<SimplifyChannelInfo>;
                        }
                        if (exportinfo.ContainsKey("GROUP"))
                        {
                            exportgroups = exportinfo["GROUP"] as List<PlaylistInfo>;
                        }

                        // Type "0" exports every non-downloaded channel with its playlist names,
                        // plus every empty playlist as a type "4" entry. Playlist "0" is never
                        // exported as a group.
                        if (exporttype == "0")
                        {
                            foreach (ChannelInfo exportchannel in allchannelinfo)
                            {
                                if (!exportchannel.Downloaded)
                                {
                                    foreach (PlaylistInfo exportgroup in general.PlaylistCollection)
                                    {
                                        // The exported playlist names are added to the live
                                        // channel objects in allchannelinfo, not to copies.
                                        if (exportgroup.Id != "0" && exportgroup.Channel_Ids.Contains(exportchannel.CHGUID) && !exportchannel.PlaylistName.ContainsKey(exportgroup.Id))
                                        {
                                            exportchannel.PlaylistName.Add(exportgroup.Id, exportgroup.Name);
                                        }
                                    }
                                    // exportinfos holds the live records, which now carry their
                                    // playlist names.
                                    exportinfos.Add(exportchannel);
                                }
                            }
                            foreach (ChannelInfo exportchannel in exportinfos)
                            {
                                exportlist.Add(ToExportXMLChannelInfo(exportchannel, exporttype, true));
                            }
                            foreach (PlaylistInfo exportgroup in general.PlaylistCollection)
                            {
                                // An empty playlist is written as an entry whose only data is the
                                // serialized name table and type "4".
                                if (exportgroup.Id != "0" && exportgroup.Channel_Ids.Count == 0)
                                {
                                    XMLChannelInfo emptygroup = new XMLChannelInfo();
                                    Hashtable groupname = new Hashtable();
                                    groupname.Add(exportgroup.Id, exportgroup.Name);
                                    // HashToString serializes the one-entry id-to-name table.
                                    emptygroup.playlistName = DFSM.HashToString(groupname);
                                    emptygroup.exportType = "4";
                                    exportlist.Add(emptygroup);
                                }
                            }
                            // A new DFXMLModule, not the shared instance, writes to the chosen
                            // path, so the shared instance's file names are left as they are.
                            new DFXMLModule() { ChannelFileName = exportpath, ChannelInfoList = exportlist }.SetChannelCollection();
                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_OK, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                        // Type "1" exports only the chosen channels, without playlist names.
                        if (exporttype == "1")
                        {
                            // The chosen GUIDs are gathered first and then matched against the
                            // stored records.
                            List<string> exportids = new List<string>();
                            foreach (SimplifyChannelInfo exportsimple in exportchannels)
                            {
                                exportids.Add(exportsimple.CHGUID);
                            }
                            foreach (ChannelInfo exportchannel in allchannelinfo)
                            {
                                if (!exportchannel.Downloaded && exportids.Contains(exportchannel.CHGUID))
                                {
                                    exportinfos.Add(exportchannel);
                                }
                            }
                            foreach (ChannelInfo exportchannel in exportinfos)
                            {
                                exportlist.Add(ToExportXMLChannelInfo(exportchannel, exporttype, false));
                            }
                            new DFXMLModule() { ChannelFileName = exportpath, ChannelInfoList = exportlist }.SetChannelCollection();
                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_OK, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                        // Type "2" exports the channels that belong to the chosen playlists, each
                        // only once, plus the chosen playlists that are empty.
                        if (exporttype == "2")
                        {
                            List<string> groupids = new List<string>();
                            List<string> addedids = new List<string>();
                            foreach (PlaylistInfo exportgroup in exportgroups)
                            {
                                groupids.Add(exportgroup.Id);
                            }
                            foreach (ChannelInfo exportchannel in allchannelinfo)
                            {
                                if (!exportchannel.Downloaded)
                                {
                                    foreach (PlaylistInfo exportgroup in general.PlaylistCollection)
                                    {
                                        // A channel enters exportinfos the first time it is found
                                        // in a chosen playlist, and it gains the name of every
                                        // chosen playlist it belongs to.
                                        if (exportgroup.Id != "0" && exportgroup.Channel_Ids.Contains(exportchannel.CHGUID) && groupids.Contains(exportgroup.Id))
                                        {
                                            if (!exportchannel.PlaylistName.ContainsKey(exportgroup.Id))
                                            {
                                                exportchannel.PlaylistName.Add(exportgroup.Id, exportgroup.Name);
                                            }
                                            if (!addedids.Contains(exportchannel.CHGUID))
                                            {
                                                addedids.Add(exportchannel.CHGUID);
                                                exportinfos.Add(exportchannel);
                                            }
                                        }
                                    }
                                }
                            }
                            foreach (ChannelInfo exportchannel in exportinfos)
                            {
                                exportlist.Add(ToExportXMLChannelInfo(exportchannel, exporttype, true));
                            }
                            foreach (PlaylistInfo exportgroup in general.PlaylistCollection)
                            {
                                if (exportgroup.Id != "0" && exportgroup.Channel_Ids.Count == 0 && groupids.Contains(exportgroup.Id))
                                {
                                    XMLChannelInfo emptygroup = new XMLChannelInfo();
                                    Hashtable groupname = new Hashtable();
                                    groupname.Add(exportgroup.Id, exportgroup.Name);
                                    emptygroup.playlistName = DFSM.HashToString(groupname);
                                    emptygroup.exportType = "4";
                                    exportlist.Add(emptygroup);
                                }
                            }
                            new DFXMLModule() { ChannelFileName = exportpath, ChannelInfoList = exportlist }.SetChannelCollection();
                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_OK, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_ERROR, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    }
                    // A TYPE other than "0", "1" or "2" writes nothing and sends no result.
                    break;

                case UIActionMsg.MSG_IMPORT_CHANNEL_XML:
                    try
                    {
                        string importtype = "0";
                        List<PlaylistInfo> importgroups = new List<PlaylistInfo>();
                        List<ChannelInfo> importchannels = new List<ChannelInfo>();
                        string importpath = target as string;
                        // An empty path, a missing file or a file that cannot be read is reported
                        // as an error and nothing is imported.
                        if (importpath == null || importpath == string.Empty)
                        {
                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_ERROR, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                        FileInfo importfile = new FileInfo(importpath);
                        if (!importfile.Exists)
                        {
                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_ERROR, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                        // A separate DFXMLModule reads the file, so the shared instance's file
                        // names stay unchanged.
                        DFXMLModule importxml = new DFXMLModule();
                        importxml.ChannelFileName = importpath;
                        List<XMLChannelInfo> importlist = new List<XMLChannelInfo>();
                        try
                        {
                            importlist = importxml.GetChannelCollection();
                        }
                        catch (Exception)
                        {
                            this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_ERROR, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                            break;
                        }
                        List<string> groupids = new List<string>();
                        List<string> channelids = new List<string>();
                        // importid starts at the current channel count, so with 10 records the
                        // imported channels get ids 10, 11 and so on.
                        int importid = allchannelinfo.Count;
                        foreach (XMLChannelInfo xmlitem in importlist)
                        {
                            // Type "4" entries hold only an empty playlist name. They become
                            // groups with a new id and no channels.
                            if (xmlitem.exportType == "4")
                            {
                                Hashtable groupnames = DFSM.StringToHash(xmlitem.playlistName);
                                if (groupnames != null && groupnames.Count > 0)
                                {
                                    foreach (DictionaryEntry groupentry in groupnames)
                                    {
                                        PlaylistInfo newgroup = new PlaylistInfo();
                                        // A type "4" group gets a fresh GUID at once, so two empty
                                        // groups with the same name stay separate.
                                        newgroup.Id = Guid.NewGuid().ToString().ToLower();
                                        newgroup.Name = groupentry.Value as string;
                                        if (!groupids.Contains(newgroup.Id))
                                        {
                                            importgroups.Add(newgroup);
                                            groupids.Add(newgroup.Id);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ChannelInfo importchannel = new ChannelInfo();
                                // Every imported channel gets a new GUID, so importing the same
                                // file twice adds the same channels again rather than replacing
                                // them.
                                importchannel.CHGUID = Guid.NewGuid().ToString().ToLower();
                                // Imported channel ids follow on from the current channel count
                                // and go up by one per channel.
                                importchannel.Id = importid++;
                                importchannel.Account = xmlitem.account;
                                // ConvertType turns the XML text into the enum value for each enum
                                // field.
                                importchannel.AlbumClass = (ALBUMCLASS)ConvertType(ENUM.ALBUMCLASS, xmlitem.albumclass);
                                importchannel.AlbumMode = (ALBUMMODE)ConvertType(ENUM.ALBUMMODE, xmlitem.albummode);
                                // Choosed is read from its string form with StringToHash, the
                                // reverse of HashToString on export.
                                importchannel.Choosed = DFSM.StringToHash(xmlitem.choosed);
                                if (xmlitem.customizeddata != null)
                                {
                                    // The customized data is read as Base64 UTF-8 text and then
                                    // parsed into a hash. The "token" entry is dropped so no token
                                    // is taken in from the file.
                                    importchannel.CustomizedData = DFSM.StringToHash(Encoding.UTF8.GetString(Convert.FromBase64String(xmlitem.customizeddata)));
                                    if (importchannel.CustomizedData != null && importchannel.CustomizedData.ContainsKey("token"))
                                    {
                                        importchannel.CustomizedData.Remove("token");
                                    }
                                }
                                importchannel.Description = xmlitem.description;
                                importchannel.ImagePath = xmlitem.imagepath;
                                importchannel.Keyword = xmlitem.keyword;
                                int importmode = 0;
                                // A missing or non-numeric mode number gives 0.
                                int.TryParse(xmlitem.modenumber, out importmode);
                                importchannel.ModeNumber = importmode;
                                importchannel.Name = xmlitem.name;
                                importchannel.PlayStyle = (PLAYSTYLE)ConvertType(ENUM.PLAYSTYLE, xmlitem.playstyle);
                                importchannel.PluginGUID = xmlitem.pluginguid;
                                importchannel.Resource = (PhotoResource)ConvertType(ENUM.PhotoResource, xmlitem.resource);
                                if (xmlitem.albumpwd != null)
                                {
                                    // Album passwords are read as Base64 UTF-8 text. Album
                                    // accounts and ids below are read as plain text.
                                    importchannel.AlbumPwd = DFSM.StringToList(Encoding.UTF8.GetString(Convert.FromBase64String(xmlitem.albumpwd)));
                                }
                                if (xmlitem.albumaccount != null)
                                {
                                    // Album accounts and ids go through StringToList, the reverse
                                    // of ListToString on export.
                                    importchannel.AlbumAccount = DFSM.StringToList(xmlitem.albumaccount);
                                }
                                if (xmlitem.albumid != null)
                                {
                                    importchannel.AlbumId = DFSM.StringToList(xmlitem.albumid);
                                }
                                if (xmlitem.isdelete != null && xmlitem.isdelete != string.Empty)
                                {
                                    try
                                    {
                                        importchannel.IsDelete = Convert.ToBoolean(xmlitem.isdelete);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                int importlimit = 0;
                                if (xmlitem.downloadlimit != null)
                                {
                                    // A missing or unreadable download limit stays 0.
                                    int.TryParse(xmlitem.downloadlimit, out importlimit);
                                }
                                importchannel.DownloadLimit = importlimit;
                                if (xmlitem.channelURL != null)
                                {
                                    importchannel.ChannelURL = xmlitem.channelURL;
                                }
                                // An empty playAll keeps the default. A value that is not a valid
                                // boolean is ignored, as it is for isdelete.
                                if (xmlitem.playAll != string.Empty)
                                {
                                    try
                                    {
                                        importchannel.PlayAll = Convert.ToBoolean(xmlitem.playAll);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // The import type ends up as the exportType of the last channel
                                // entry read. Empty-group entries (type "4") do not change it.
                                importtype = xmlitem.exportType;
                                if (!channelids.Contains(importchannel.CHGUID))
                                {
                                    importchannels.Add(importchannel);
                                    channelids.Add(importchannel.CHGUID);
                                }
                                // Type "1" exports carry no playlist names, so only the other
                                // types rebuild groups.
                                if (importtype != "1")
                                {
                                    Hashtable groupnames = new Hashtable();
                                    if (xmlitem.playlistName != null)
                                    {
                                        groupnames = DFSM.StringToHash(xmlitem.playlistName);
                                    }
                                    foreach (DictionaryEntry groupentry in groupnames)
                                    {
                                        // The first time a group key appears, a new group is
                                        // created holding this channel. Later channels with the
                                        // same key are added to that existing group.
                                        if (!groupids.Contains(groupentry.Key as string))
                                        {
                                            PlaylistInfo newgroup = new PlaylistInfo();
                                            newgroup.Id = groupentry.Key as string;
                                            groupids.Add(newgroup.Id);
                                            newgroup.Name = groupentry.Value as string;
                                            if (!newgroup.Channel_Ids.Contains(importchannel.CHGUID))
                                            {
                                                newgroup.Channel_Ids.Add(importchannel.CHGUID);
                                            }
                                            importgroups.Add(newgroup);
                                        }
                                        else
                                        {
                                            // Every imported group with that key gets the channel,
                                            // unless the channel is already listed in it.
                                            foreach (PlaylistInfo existgroup in importgroups)
                                            {
                                                if (!existgroup.Channel_Ids.Contains(importchannel.CHGUID) && groupentry.Key as string == existgroup.Id)
                                                {
                                                    existgroup.Channel_Ids.Add(importchannel.CHGUID);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Group ids taken from the file were only used to link channels to groups
                        // while reading. Every imported group now gets a new id, so it cannot
                        // clash with an existing playlist.
                        foreach (PlaylistInfo importgroup in importgroups)
                        {
                            importgroup.Id = Guid.NewGuid().ToString().ToLower();
                        }
                        // The reply hands the path, type, channels and groups to the UI. This case
                        // stores nothing itself.
                        Hashtable importresult = new Hashtable();
                        importresult.Add("PATH", importpath);
                        importresult.Add("TYPE", importtype);
                        importresult.Add("CHANNEL", importchannels);
                        importresult.Add("GROUP", importgroups);
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_IMPORT_CHANNEL_INFO, importresult, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    }
                    catch (Exception)
                    {
                        // Exceptions outside the file read send the same error result.
                        this.SendMsgExToDFTM(UIActionMsg.MSG_SEND_CHANNEL_XML_RESULT, DFResult.DFR_CC_ERROR, DFWinMsg.FROM_CC, DFWinMsg.FROM_UI, null, null);
                    }
                    break;

                #endregion // 匯出匯入頻道
            }
            return result;
        }

        /// <summary>
        /// Adds the status if the channel has none yet, otherwise overwrites it. This avoids a
        /// duplicate-key error when adding.
        /// </summary>
        private void SetDownloadThreadStatus(string chguid, ThreadStatus status)
        {
            if (DownloadThreadStatus.ContainsKey(chguid))
            {
                DownloadThreadStatus[chguid] = status;
            }
            else
            {
                DownloadThreadStatus.Add(chguid, status);
            }
        }

        /// <summary>
        /// 讓正在下載或等待中的頻道重新取得下載內容
        /// </summary>
        private void RegetDownload(string chguid)
        {
            // A channel that is downloading now gets a Reget status, and its running download
            // reacts to that status.
            if (DownloadHash.ContainsKey(chguid))
            {
                DownloadTimer.Stop();
                SetDownloadThreadStatus(chguid, ThreadStatus.Reget);
            }
            // A non-null entry in SuspendDownloadList marks a paused download that had already
            // started. A null entry marks one that was only queued. Both are taken off the suspend
            // list, but only the started one is set to Reget.
            if (SuspendDownloadList.ContainsKey(chguid) && SuspendDownloadList[chguid] != null)
            {
                DownloadTimer.Stop();
                SuspendDownloadList.Remove(chguid);
                SetDownloadThreadStatus(chguid, ThreadStatus.Reget);
            }
            else if (SuspendDownloadList.ContainsKey(chguid))
            {
                SuspendDownloadList.Remove(chguid);
            }
            // A channel that is waiting in DownloadList and not yet running is taken off the
            // queue. It is marked Reget, so a later add puts it back in.
            if (DownloadList.SearchIndexbyChannelGUID(chguid) != -1 && !DownloadHash.ContainsKey(chguid))
            {
                DownloadTimer.Stop();
                DownloadList.RemoveAt(DownloadList.SearchIndexbyChannelGUID(chguid));
                SetDownloadThreadStatus(chguid, ThreadStatus.Reget);
            }
            // The timer may have been stopped by any branch above, so it is restarted on every
            // path.
            if (!DownloadTimer.Enabled)
            {
                DownloadTimer.Start();
            }
        }

        /// <summary>
        /// 把source有而dest沒有的下載相簿加進dest
        /// </summary>
        private bool AddMissingDownloadAlbums(ChannelInfo dest, ChannelInfo source)
        {
            // Returns true when at least one album was added.
            bool ischange = false;
            // The three Download_Album lists are parallel: index i of the id, password and account
            // lists describe the same album. Source must keep all three the same length, or the
            // indexing throws.
            for (int i = 0; i < source.Download_AlbumId.Count; i++)
            {
                // Example: dest {a} and source {a, b} add b with its password and account, and the
                // method returns true.
                if (!dest.Download_AlbumId.Contains(source.Download_AlbumId[i]))
                {
                    dest.Download_AlbumId.Add(source.Download_AlbumId[i]);
                    dest.Download_AlbumPwd.Add(source.Download_AlbumPwd[i]);
                    dest.Download_AlbumAccount.Add(source.Download_AlbumAccount[i]);
                    ischange = true;
                }
            }
            return ischange;
        }

        /// <summary>
        /// Replaces dest's album lists with copies of source's lists. Clearing first means no stale
        /// albums remain. ToArray also keeps this working when dest and source share the same
        /// lists.
        /// </summary>
        private void CopyDownloadAlbums(ChannelInfo dest, ChannelInfo source)
        {
            dest.Download_AlbumAccount.Clear();
            dest.Download_AlbumId.Clear();
            dest.Download_AlbumPwd.Clear();
            // All three lists are cleared and refilled together, so they stay parallel, index for
            // index.
            dest.Download_AlbumAccount.AddRange(source.Download_AlbumAccount.ToArray());
            dest.Download_AlbumId.AddRange(source.Download_AlbumId.ToArray());
            dest.Download_AlbumPwd.AddRange(source.Download_AlbumPwd.ToArray());
        }

        /// <summary>
        /// 取得"目前頻道序號/頻道總數 頻道名稱"
        /// </summary>
        private string GetPlayingChannelTitle()
        {
            string total = "0";
            string current = "0";
            List<string> inuseids = new List<string>();
            // Only the first playlist in use is counted. Channels are counted when their
            // Downloaded flag matches the playlist's CurrrentChannelIsDownload.
            foreach (PlaylistInfo inuse in general.PlaylistCollection)
            {
                if (!inuse.Inuse)
                {
                    continue;
                }
                foreach (ChannelInfo info in allchannelinfo)
                {
                    // Channels are counted in allchannelinfo order, not the playlist's own order,
                    // so the position follows the store.
                    if (inuse.Channel_Ids.Contains(info.CHGUID) && info.Downloaded == inuse.CurrrentChannelIsDownload)
                    {
                        inuseids.Add(info.CHGUID);
                    }
                }
                total = inuseids.Count.ToString();
                // With no playlist in use, or when the channel is not found, the title starts with
                // "0/0" or "0/N". Example: as the third of five channels it reads "3/5 Name".
                // channel must not be null here.
                int position = inuseids.IndexOf(channel.CHGUID);
                if (position != -1)
                {
                    current = (position + 1).ToString();
                }
                break;
            }
            // Produces "current/total name".
            return current + "/" + total + " " + channel.Name;
        }

        /// <summary>
        /// Copies the channel into the XML form, leaving out null fields. Playlist names are only
        /// written when withPlaylistName is true.
        /// </summary>
        private XMLChannelInfo ToExportXMLChannelInfo(ChannelInfo info, string exportType, bool withPlaylistName)
        {
            // Fields that are null on the channel stay at the XMLChannelInfo defaults.
            XMLChannelInfo xci = new XMLChannelInfo();
            if (info.Account != null)
            {
                xci.account = info.Account;
            }
            // Enum fields are written as their ToString text.
            xci.albumclass = info.AlbumClass.ToString();
            xci.albummode = info.AlbumMode.ToString();
            if (info.Choosed != null)
            {
                xci.choosed = DFSM.HashToString(info.Choosed);
            }
            if (info.CustomizedData != null)
            {
                // The "token" entry is removed from the channel's own CustomizedData before
                // export, not from a copy, so the in-memory channel loses it as well.
                if (info.CustomizedData.ContainsKey("token"))
                {
                    info.CustomizedData.Remove("token");
                }
                // HashToString turns the remaining entries into one string.
                xci.customizeddata = DFSM.HashToString(info.CustomizedData);
            }
            if (info.Description != null)
            {
                xci.description = info.Description;
            }
            if (info.ImagePath != null)
            {
                xci.imagepath = info.ImagePath.ToString();
            }
            if (info.Keyword != null)
            {
                xci.keyword = info.Keyword;
            }
            xci.modenumber = info.ModeNumber.ToString();
            if (info.Name != null)
            {
                xci.name = info.Name;
            }
            xci.playstyle = info.PlayStyle.ToString();
            if (info.PluginGUID != null)
            {
                xci.pluginguid = info.PluginGUID;
            }
            xci.resource = info.Resource.ToString();
            if (withPlaylistName && info.PlaylistName != null)
            {
                xci.playlistName = DFSM.HashToString(info.PlaylistName);
            }
            // Numeric and boolean fields are written as ToString text, which the import reads with
            // TryParse and Convert.ToBoolean.
            xci.downloadlimit = info.DownloadLimit.ToString();
            xci.isdelete = info.IsDelete.ToString();
            if (info.ChannelURL != null)
            {
                xci.channelURL = info.ChannelURL;
            }
            if (info.AlbumId != null)
            {
                // List fields are joined by ListToString. Passwords are written the same way as
                // ids and accounts.
                xci.albumid = DFSM.ListToString(info.AlbumId);
            }
            if (info.AlbumPwd != null)
            {
                xci.albumpwd = DFSM.ListToString(info.AlbumPwd);
            }
            if (info.AlbumAccount != null)
            {
                xci.albumaccount = DFSM.ListToString(info.AlbumAccount);
            }
            xci.playAll = info.PlayAll.ToString();
            // exportType records which export mode produced the entry. The import takes its type
            // from the last channel entry.
            xci.exportType = exportType;
            return xci;
        }
    }
}
