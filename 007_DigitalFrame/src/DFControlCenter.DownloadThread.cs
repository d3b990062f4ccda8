/*
 * Downloads one channel's photos through its plugin and mirrors them on disk as scaled JPEG files
 * indexed by channels.xml, albums.xml and one photos.xml per album folder. The work runs in a
 * fixed order: root check, optional purge, album list, album filters and folder guids, per-album
 * photo lists with id shortening, DFSM.ProcessDownloadPhotos, then channels.xml and albums.xml,
 * and last the per-photo save loop. Progress and errors leave through SendMsgExToDFTM. Other
 * threads steer the work through the shared DownloadThreadStatus table and DownloadList, which are
 * polled between steps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Collections;
using System.Web;
using DigitalFrame.ImageModule;
using DigitalFrame.GeneralFunction;
using DigitalFrame.CmdDefine;
using DigitalFrame.StructureDefine;

using DigitalFrame.PluginInterface;

namespace DigitalFrame {
    public partial class DFControlCenter : System.Windows.Forms.Form
    {
        /// <summary>
        /// This is the download worker for one channel. It fetches the album and photo lists
        /// through the channel's plugin, saves scaled JPEGs under DownloadPath\CHGUID\AlbumGUID,
        /// keeps channels.xml, albums.xml and each photos.xml up to date, and reports progress and
        /// disk errors through SendMsgExToDFTM.
        /// </summary>
        private void DownloadThread(object channelplugins)
        {
            // One DFXMLModule serves every XML file here. Its file-name, list and
            // IsCommand/IsResponse properties are set again before each read or write, so each Get
            // or Set call acts on whatever file name was assigned last. Moving a call away from
            // its assignments would read or write the wrong file.
            DigitalFrame.XMLModule.DFXMLModule xmlmp = new DigitalFrame.XMLModule.DFXMLModule();
            int nRet = 0;
            // hash receives the plugin table from the argument. The plugin instance used for all
            // album, photo and image retrieval is looked up in it by the channel's PluginGUID.
            Hashtable hash = new Hashtable();
            // If the argument table is empty, the loop below never runs and channelinfo stays this
            // fresh instance.
            DigitalFrame.StructureDefine.ChannelInfo channelinfo = new DigitalFrame.StructureDefine.ChannelInfo();
            // The argument is a Hashtable whose key is the ChannelInfo and whose value is a plugin
            // table keyed by plugin GUID. Only the last entry is kept, so callers pass a single
            // entry.
            foreach (DictionaryEntry item in (Hashtable)channelplugins) {
                channelinfo = (DigitalFrame.StructureDefine.ChannelInfo)item.Key;
                hash = (Hashtable)item.Value;
            }

            // pic_tmp ends up holding the photo list that is handed to DFSM.ProcessDownloadPhotos
            // and then walked by the save loop. It is replaced by a new collection before the
            // album loop starts.
            DigitalFrame.StructureDefine.PhotoInfoCollection pic_tmp = new DigitalFrame.StructureDefine.PhotoInfoCollection();
            List<DigitalFrame.XMLModule.XMLAlbumInfo> lstalbum = new List<DigitalFrame.XMLModule.XMLAlbumInfo>();
            FileInfo fiAlbumXml;
            DigitalFrame.StructureDefine.AlbumInfoCollection aictmps;
            bool checkflag;
            FileInfo fiAlbum;
            List<DigitalFrame.XMLModule.XMLAlbumInfo> lstAlbumcopy;
            DigitalFrame.StructureDefine.PhotoInfoCollection picTemps;
            // ki holds the channel's index in DownloadList after each lookup in the save loop, and
            // a value of -1 there ends the thread.
            int kk, kj2, ki;
            DigitalFrame.StructureDefine.PhotoInfo photoslt;
            List<DigitalFrame.XMLModule.XMLPhotoInfo> lstPhotosp, lstPhotospt;
            DigitalFrame.XMLModule.XMLPhotoInfo xmlpt;
            DigitalFrame.XMLModule.XMLChannelInfo xmlc;
            DigitalFrame.XMLModule.XMLAlbumInfo xmlp;
            DigitalFrame.XMLModule.XMLPhotoInfo xmlpts;
            System.Drawing.Image image2;
            // tmppropertyItemClone carries the DateTimeOriginal tag that is built for each saved
            // photo that has a date.
            PropertyItem tmppropertyItemClone;
            DateTime datevalue;
            string dates;
            int kii;
            DigitalFrame.XMLModule.XMLPhotoInfo xmlpt2;
            DigitalFrame.XMLModule.XMLPhotoInfo xmlpt2t;
            DigitalFrame.XMLModule.XMLPhotoInfo xmlpt3;

            // 檢查是否有寫入權限
            DirectoryInfo diTemp = new DirectoryInfo(general.DownloadPath);
            // Before any work, the download root is checked. A missing drive gives UC_DO_FAIL. An
            // existing folder whose attributes equal ReadOnly gives UC_WRITE_ERROR. A missing
            // folder is created through CheckDirectory, and its failure codes map to storage,
            // write or read errors.
            if (!diTemp.Root.Exists) {
                // UC_DO_FAIL goes to the task manager with the settings module as sender. Nothing
                // has been read or written yet, so stopping here leaves the disk as it was.
                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                return;
            }
            else if (diTemp.Exists) {
                if (diTemp.Attributes == FileAttributes.ReadOnly) {
                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                    return;
                }
            }
            else {
                // CheckDirectory is given the download root, and its return code picks the
                // message. Within this branch only RET_SUCCESS lets the thread continue.
                nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                    if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                    }
                    else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                    }
                    else {
                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                    }

                    return;
                }

            }

            // A channel with no plugin GUID cannot be downloaded. It is reported with the channel
            // attached, and the thread ends.
            if (channelinfo.PluginGUID == null) {
                this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY, channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                return;
            }
            
            // 進行刪除實際作業
            if ((this.channel != null && channelinfo.CHGUID == this.channel.CHGUID) && this.channel.Downloaded && channelinfo.IsDelete) {
                DigitalFrame.StructureDefine.ChannelInfoCollection channelinfocollection = new DigitalFrame.StructureDefine.ChannelInfoCollection();
                DFSM.GetAllChannelInfo(ref channelinfocollection);
                int del_count = 0;
                foreach (DigitalFrame.StructureDefine.ChannelInfo ch in channelinfocollection) {
                    if (ch.Downloaded) { del_count++; }
                    if (del_count >= 2) {
                        // PostMessage returns without waiting for the parent window, so the
                        // refresh runs on the UI side while this thread goes on.
                        DFGeneralFunction.PInvoke.PostMessage(this.ParentHandle, (UInt32)MSettingCmdDefine.UI_REFRESH_THUMBLIST, 0, 0);
                        break;
                    }
                }
                // With zero downloaded channels neither branch runs, and the counters are left as
                // they are.
                if (del_count == 1) {
                    // The cast notice is sent twice: once through SendMsgExToDFTM, and once
                    // through SendMsg with the task manager as both sender and target.
                    this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_CAST_DOWNLOAD_NOTICE, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                    this.SendMsg(DFTM_CmdDefine.UC_CAST_DOWNLOAD_NOTICE, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, null, null);
                    // These form fields are shared with the rest of the class. They are zeroed
                    // when the only downloaded channel is the one being deleted, so no picture
                    // range is left pointing at it.
                    this.pic_count = this.now_pic_count = 0;
                    this.start_index = this.end_index = 0;
                }
            }

            DigitalFrame.PluginInterface.DFPlugin mp = null;
            // Whether the plugin exists is checked in Plugins, but the instance comes from the
            // table passed to the thread. If the lookup yields null, the mp check below ends the
            // thread.
            if (channelinfo.PluginGUID != null && Plugins.ContainsKey(channelinfo.PluginGUID))
            {
                mp = (DigitalFrame.PluginInterface.DFPlugin)hash[channelinfo.PluginGUID];
                // The plugin module singleton is told about the channel before any retrieval. It
                // is given the instance from this.Plugins, not the one taken from the passed
                // table.
                DigitalFrame.HostPluginModule.DFPluginModule.Instance.SendChannelInfo((DigitalFrame.PluginInterface.DFPlugin)(this.Plugins[channelinfo.PluginGUID]), channelinfo);
            }

            if (mp == null)
            {
                this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY, channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                return;
            }

            // aiccopy is the working album list. It is rebuilt in place by the Id filter, the
            // Download_AlbumId filter and the guid assignment below. The same object is then
            // placed in every UC_DOWNLOAD_START message, so its PhotoCount and
            // CurrentDownloadCount values go out with each progress report.
            DigitalFrame.StructureDefine.AlbumInfoCollection aiccopy = new DigitalFrame.StructureDefine.AlbumInfoCollection();
            // 取得相簿
            try {
                // If RetrieveAlbumList throws, the empty catch below leaves aiccopy empty. The
                // filters keep it empty, which later sends the thread down the no-album path.
                mp.RetrieveAlbumList(channelinfo).CopyTo(aiccopy);
                // Every check of DownloadThreadStatus follows the same rule. Cancel and Reget end
                // the thread at once. Pause polls once a second until the status changes or the
                // channel's key is removed, then work resumes where it stopped. A missing key
                // means the work runs on.
                if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                {
                    if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                    {
                        // 取消下載執行續
                        return;
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                    {
                        while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                    {
                        // 取消下載執行續 
                        return;
                    }
                }

            }
            catch (Exception ex) {
            }
            // pic_tmp is replaced here, so the album loop starts from an empty collection.
            pic_tmp = new StructureDefine.PhotoInfoCollection();
            #region 刪除照片

            // When the channel is marked for deletion, files are deleted in every album folder
            // whose albums.xml id matches an album returned by the service. The folder name comes
            // from the stored guid, not from the id. Subfolders are left alone.
            if (channelinfo.IsDelete) {
                // 把已下載的相簿讀到list中
                xmlmp.AlbumFileName = general.DownloadPath + channelinfo.CHGUID + "\\albums.xml";
                // Without albums.xml, lstalbum stays empty and the purge deletes nothing.
                lstalbum = new List<DigitalFrame.XMLModule.XMLAlbumInfo>();
                fiAlbumXml = new FileInfo(xmlmp.AlbumFileName);
                if (fiAlbumXml.Exists) {
                    lstalbum = xmlmp.GetAlbumCollection();
                }

                // For each album returned by the service, the stored entries are scanned for the
                // first one with the same id. That folder is emptied and the scan stops. A stored
                // album that the service no longer returns is not touched.
                foreach (DigitalFrame.StructureDefine.AlbumInfo api in aiccopy) {
                    // Checked before each service album, so a cancel stops the purge before the
                    // next folder is touched.
                    if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                    {
                        if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                        {
                            // 取消下載執行續
                            return;
                        }
                        else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                        else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                        {
                            // 取消下載執行續
                            return;
                        }
                    }
                    foreach (DigitalFrame.XMLModule.XMLAlbumInfo xap in lstalbum) {
                        // Checked again for every stored entry compared, so a pause can take
                        // effect in the middle of a long albums.xml.
                        if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                        {
                            if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                            {
                                // 取消下載執行續
                                return;
                            }
                            else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                            {
                                while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                            else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                            {
                                // 取消下載執行續
                                return;
                            }
                        }
                        if (xap.id == api.Id) {
                            DirectoryInfo diAlbum = new DirectoryInfo(general.DownloadPath + channelinfo.CHGUID + "\\" + xap.guid);
                            if (!diAlbum.Exists) {
                                // A missing folder ends the scan for this album only, and the
                                // outer loop moves on to the next service album.
                                break;
                            }

                            FileInfo[] fis2 = diAlbum.GetFiles();
                            if (fis2 == null) {
                                break;
                            }

                            foreach (FileInfo fiDelete in fis2) {
                                // Files are deleted one at a time through
                                // DFGeneralFunction.DeleteFile. Its result is not checked, so a
                                // file that cannot be deleted does not stop the rest.
                                DFGeneralFunction.DeleteFile(fiDelete.FullName);
                            }

                            break;
                        }
                    }
                }
            }

            #endregion

            // Albums without an Id are dropped here, before any filter.
            DigitalFrame.StructureDefine.AlbumInfoCollection aicupdates = new DigitalFrame.StructureDefine.AlbumInfoCollection();
            // The albums are copied aside, and aiccopy is refilled from the copy with only the
            // albums that have an Id. For example, a list of A, an album without an Id, and C
            // leaves A and C in their original order.
            aiccopy.CopyTo(aicupdates);
            aiccopy.Clear();
            foreach (DigitalFrame.StructureDefine.AlbumInfo taic in aicupdates) {
                if (taic.Id != null) {
                    aiccopy.Add(taic);
                }
            }

            // 只下載要下載的相簿
            if (channelinfo.Download_AlbumId != null && channelinfo.Download_AlbumId.Count > 0) {
                // When Download_AlbumId has entries, aiccopy is rebuilt from aicupdates with only
                // the listed albums, in the service's order. For example, service albums A, B and
                // C with Download_AlbumId holding C and X leave only C, and X matches nothing and
                // is ignored. A null or empty list keeps every album that has an Id.
                aiccopy.Clear();
                foreach (DigitalFrame.StructureDefine.AlbumInfo api in aicupdates) {
                    if (api.Id != null) {
                        checkflag = false;
                        // The scan does not stop at a match, so an id repeated in Download_AlbumId
                        // still adds the album once.
                        foreach (string str in channelinfo.Download_AlbumId) {
                            if (str == api.Id) {
                                checkflag = true;
                            }
                        }

                        if (checkflag) {
                            aiccopy.Add(api);
                        }
                    }
                }
            }
            //暫時比較綁定Id是否與目前db中的相簿一致 確認哪些不同
            fiAlbum = new FileInfo(general.DownloadPath + channelinfo.CHGUID + "\\albums.xml");
            // lstAlbumcopy holds the stored album entries, so albums that are already known keep
            // their folder guid. If albums.xml is missing, or reading it fails and the checks in
            // the catch do not end the thread, the list stays empty. In that case every album
            // except the untitled one gets a fresh guid.
            lstAlbumcopy = new List<DigitalFrame.XMLModule.XMLAlbumInfo>();
            if (fiAlbum.Exists) {
                try {
                    xmlmp.AlbumFileName = fiAlbum.FullName;
                    lstAlbumcopy = xmlmp.GetAlbumCollection();
                }
                catch (System.Exception ex) {
                    // 檢查是否有寫入權限
                    DirectoryInfo dia = new DirectoryInfo(general.DownloadPath);
                    // A failed read of albums.xml goes through the same root checks as the start
                    // of the thread. When the folder exists and is not read-only, no message is
                    // sent and the work goes on.
                    if (!dia.Root.Exists) {
                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        return;
                    }
                    else if (dia.Exists) {
                        if (dia.Attributes == FileAttributes.ReadOnly) {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            return;
                        }
                    }
                    else {
                        nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                        if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                            if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            }
                            else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            }
                            else {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            }
                            return;
                        }

                    }
                }
            }

            aictmps = new DigitalFrame.StructureDefine.AlbumInfoCollection();
            // aiccopy is refilled from aictmps in the same order, and each album's AlbumGUID is
            // set on the way.
            aiccopy.CopyTo(aictmps);
            aiccopy.Clear();
            foreach (DigitalFrame.StructureDefine.AlbumInfo tmpai in aictmps) {
                // Checked once per album while the folder guids are assigned.
                if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                {
                    if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                    {
                        // 取消下載執行續
                        return;
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                    {
                        while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                    {
                        // 取消下載執行續 
                        return;
                    }
                }
                // The untitled album uses its Id as its folder guid. Any other album reuses the
                // guid stored for the same id, or gets a fresh Guid if it is new.
                if (tmpai.Id != "DORMETRO-Untitled-Album") {
                    checkflag = false;
                    // The first stored entry with the same id supplies the guid, so a new download
                    // reuses the folder that the album had before.
                    foreach (DigitalFrame.XMLModule.XMLAlbumInfo xmlai in lstAlbumcopy) {
                        if (xmlai.id == tmpai.Id) {
                            checkflag = true;
                            tmpai.AlbumGUID = xmlai.guid;
                            break;
                        }
                    }

                    if (checkflag == false) {
                        // A new album gets a random Guid string as its folder name. That guid is
                        // written into albums.xml further down, so the next run finds it again by
                        // id.
                        tmpai.AlbumGUID = System.Guid.NewGuid().ToString();
                    }
                }
                else {
                    tmpai.AlbumGUID = tmpai.Id;
                }

                aiccopy.Add(tmpai);

            }

            // 取得照片資訊
            foreach (DigitalFrame.StructureDefine.AlbumInfo api in aiccopy) {
                // Checked before each album's photo list is requested from the plugin.
                if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                {
                    if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                    {
                        // 取消下載執行續
                        return;
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                    {
                        while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                    {
                        // 取消下載執行續
                        return;
                    }
                }
                picTemps = new StructureDefine.PhotoInfoCollection();
                try {
                    // The plugin gets a clone of the channel. If it throws, the empty catch leaves
                    // picTemps empty. The album then stays in the list with a PhotoCount of zero,
                    // and its folder is still created.
                    mp.RetrievePhotoList(channelinfo.Clone(), api).CopyTo(picTemps);
                }
                catch (Exception ex) {
                }

                // PhotoCount is replaced by the number of photos actually returned, so the
                // progress totals match the list.
                if (picTemps.Length != api.PhotoCount) {
                    // The entry is found again by Id in aiccopy. For example, an album that
                    // announces 120 photos but whose list returns 118 ends with a PhotoCount of
                    // 118.
                    aiccopy[aiccopy.SearchIndexbyAlbumID(api.Id)].PhotoCount = picTemps.Length;
                }

                // Checked again after the photo list arrives and before the album folder is
                // created.
                if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                {
                    if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                    {
                        // 取消下載執行續
                        return;
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                    {
                        while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                    {
                        // 取消下載執行續
                        return;
                    }
                }

                // 主動認証的相簿unexpected error
                if (api.AlbumGUID == "DORMETRO-Untitled-Album") {
                    // The untitled album's AlbumGUID was set to its Id above, which is what this
                    // test picks out. The first entry with that guid gets the returned count, and
                    // the scan stops.
                    for (int j = 0; j < aiccopy.Count; j++) {
                        if (aiccopy[j].AlbumGUID == api.AlbumGUID) {
                            aiccopy[j].PhotoCount = picTemps.Length;
                            break;
                        }
                    }
                }

                // The album folder is created before the photo list is handled. If it cannot be
                // created, the thread ends without a message.
                nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath + channelinfo.CHGUID + "\\" + api.AlbumGUID);
                // Both failure codes end the thread the same way, and only RET_SUCCESS continues.
                switch (nRet) {
                    case DFGF_RetCode.RET_SUCCESS:
                        break;
                    case DFGF_RetCode.RET_NO_ACCESS_AUTHORITY:
                        return;
                    default:
                        return;
                }

                // Each photo is stored as DownloadPath + CHGUID + "\\" + AlbumGUID + "\\" + Id +
                // extension, and 75 characters are reserved for everything except DownloadPath and
                // Id. An Id may therefore use at most 218 - (DownloadPath.Length + 75) characters.
                // For example, a 40-character DownloadPath leaves 218 - 115 = 103 characters for
                // the Id. If DownloadPath alone is 143 characters or more, no Id fits, and the
                // whole download stops with a message box.
                for (int i = 0; i < picTemps.Length; i++) {
                    if (general.DownloadPath.Length + 75 >= 218) {
                        MessageBox.Show("設定路徑過長！");
                        return;
                    }

                    // An overlong Id is cut to the allowed length and then given a "kR-" prefix,
                    // where k counts the later Ids in this album whose truncated form is the same.
                    // For example, three long Ids that share their first 103 characters become
                    // "2R-…", "1R-…" and "0R-…", so they no longer map to one file name. The later
                    // Ids are truncated in place here, so when the outer loop reaches them they
                    // are already short enough and only pick up their own prefix. The prefix is
                    // added after the cut.
                    if ((picTemps[i].Id.Length + general.DownloadPath.Length + 75) >= 218) {
                        picTemps[i].Id = picTemps[i].Id.Substring(0, 218 - (general.DownloadPath.Length + 75));

                        int kk2 = 0;
                        for (int j = i + 1; j < picTemps.Length; j++) {
                            if ((picTemps[j].Id.Length + (general.DownloadPath.Length + 75)) >= 218) {
                                picTemps[j].Id = picTemps[j].Id.Substring(0, 218 - (general.DownloadPath.Length + 75));
                                string edits = picTemps[j].Id;
                                if (picTemps[i].Id == edits) {
                                    kk2++;
                                }
                            }
                        }
                        picTemps[i].Id = kk2.ToString() + "R-" + picTemps[i].Id;
                    }
                }

                // After each album, the channel's photo total and album list are sent as a
                // UC_DOWNLOAD_START progress message.
                picTemps.CopyTo(pic_tmp);
                channelinfo.DownloadTotalPhoto = pic_tmp.Length;
                // A fresh Hashtable is built for each album. It carries the channel object as its
                // key and the live aiccopy list as its value.
                Hashtable progressInfo = new Hashtable();
                progressInfo.Add(channelinfo, aiccopy);
                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DOWNLOAD_START, progressInfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
            }


            //' 下載照片
            try {
                // pic_tmp is local to this thread. If the lock is not taken, ProcessDownloadPhotos
                // is simply skipped. An exception from it is reported and ends the thread.
                if (Monitor.TryEnter(pic_tmp)) {
                    // ProcessDownloadPhotos receives a clone of the channel, the album list, and
                    // pic_tmp by reference. The collection walked by the save loop below is
                    // therefore whatever the call leaves in pic_tmp.
                    DFSM.ProcessDownloadPhotos(channelinfo.Clone(), aiccopy, ref pic_tmp);
                    // Monitor.Exit pairs with the successful TryEnter and is reached only when
                    // ProcessDownloadPhotos returns normally.
                    Monitor.Exit(pic_tmp);
                }
            }
            catch (System.Exception ex) {
                // At this point nothing has been written to channels.xml or albums.xml, so ending
                // here leaves both files as they were.
                this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY,channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                return;
            }

            // ai is an empty AlbumInfo, used only as the album argument of the no-album fetch.
            DigitalFrame.StructureDefine.AlbumInfo ai = new DigitalFrame.StructureDefine.AlbumInfo();
            // When no albums came back, the photos are fetched with an empty AlbumInfo as one
            // list. Their album folder is taken from the first photo, so an empty list throws and
            // is reported by the catch below.
            if (aiccopy.Count == 0) {
                try {
                    // Checked before and after the channel-wide photo fetch, the same way as in
                    // the album loop.
                    if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                    {
                        if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                        {
                            // 取消下載執行續
                            return;
                        }
                        else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                        else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                        {
                            // 取消下載執行續
                            return;
                        }
                    }
                    // With no albums, the plugin is asked for photos using the empty AlbumInfo,
                    // and the result is copied into pic_tmp.
                    mp.RetrievePhotoList(channelinfo.Clone(), ai).CopyTo(pic_tmp);

                    if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                    {
                        if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                        {
                            // 取消下載執行續
                            return;
                        }
                        else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                        else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                        {
                            // 取消下載執行續
                            return;
                        }
                    }

                    // Unlike the album path above, this call gets channelinfo itself instead of a
                    // clone, and it runs without the TryEnter lock.
                    DFSM.ProcessDownloadPhotos(channelinfo, aiccopy, ref pic_tmp);

                    nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath + channelinfo.CHGUID + "\\" + pic_tmp[0].AlbumGUID);
                    switch (nRet) {
                        case DFGF_RetCode.RET_SUCCESS:
                            break;
                        case DFGF_RetCode.RET_NO_ACCESS_AUTHORITY:
                            return;
                        default:
                            return;
                    }
                    
                    xmlmp.PhotoFileName = general.DownloadPath + channelinfo.CHGUID + "\\" + pic_tmp[0].AlbumGUID + "\\photos.xml";
                    List<DigitalFrame.XMLModule.XMLPhotoInfo> picxml = new List<DigitalFrame.XMLModule.XMLPhotoInfo>();
                    // GetPhotoCollection reads the photos.xml named just above. picxml starts as a
                    // copy of that content, so entries can be removed from it.
                    List<DigitalFrame.XMLModule.XMLPhotoInfo> picxml2 = xmlmp.GetPhotoCollection();
                    picxml.AddRange(picxml2);
                    // Entries in photos.xml with the same id as a fetched photo are replaced, and
                    // other entries are kept. The list is only assigned to xmlmp here, not
                    // written.
                    foreach (DigitalFrame.StructureDefine.PhotoInfo p in pic_tmp) {
                        // Removal happens on picxml while the loop walks picxml2, which stays
                        // unchanged, so the enumeration is not disturbed. For example, stored ids
                        // 1 and 2 with fetched ids 2 and 3 keep 1, then add new entries for 2 and
                        // 3.
                        foreach (DigitalFrame.XMLModule.XMLPhotoInfo xmlt in picxml2) {
                            if (p.Id == xmlt.id) {
                                picxml.Remove(xmlt);
                            }
                        }
                        // These entries carry only id, title and description, without the "No
                        // Description" fallback that the save loop applies.
                        DigitalFrame.XMLModule.XMLPhotoInfo pi = new DigitalFrame.XMLModule.XMLPhotoInfo();
                        pi.id = p.Id;
                        pi.name = p.Title;
                        pi.description = p.Description;
                        picxml.Add(pi);
                    }
                    xmlmp.PhotoInfoList = picxml;
                    xmlmp.IsCommand = false;
                    xmlmp.IsResponse = false;

                    // The channel total and a new progress table are sent in the same form as the
                    // album path uses.
                    channelinfo.DownloadTotalPhoto = pic_tmp.Length;
                    Hashtable hashdownload2 = new Hashtable();
                    hashdownload2.Add(channelinfo, aiccopy);
                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DOWNLOAD_START, hashdownload2, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                }
                catch (Exception xe) {
                    // Any failure in the no-album path is logged and reported with the channel
                    // attached. The catch does not return, so the thread then goes on to the root
                    // check below.
                    Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + xe.Message);
                    this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY, channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                }
            }
            // The download root is checked once more before channels.xml is rebuilt. Any failure
            // code ends the thread without a message.
            nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
            switch (nRet) {
                case DFGF_RetCode.RET_SUCCESS:
                    break;
                case DFGF_RetCode.RET_INSUFFICIENT_FREESPACE:
                    return;
                case DFGF_RetCode.RET_NO_ACCESS_AUTHORITY:
                    return;
                default:
                    return;
            }

            // channels.xml is rebuilt from every downloaded channel, with each CHGUID listed once.
            // The current channel takes its name and description from channelinfo and its mode
            // number from the active plugin. The others take the mode from a loaded plugin if
            // there is one, or else from their stored value.
            xmlmp.ChannelFileName = general.DownloadPath + "channels.xml";
            //暫存 所有channels
            List<DigitalFrame.XMLModule.XMLChannelInfo> lstchlxml = new List<DigitalFrame.XMLModule.XMLChannelInfo>();
            List<string> lstIDchl = new List<string>();
            DigitalFrame.StructureDefine.ChannelInfoCollection cic = new DigitalFrame.StructureDefine.ChannelInfoCollection();
            // Only channels with Downloaded set are written. Channels without it drop out of
            // channels.xml on this rewrite.
            DFSM.GetAllChannelInfo(ref cic);
            foreach (DigitalFrame.StructureDefine.ChannelInfo chl in cic) {
                if (chl.Downloaded && !lstIDchl.Contains(chl.CHGUID)) {
                    lstIDchl.Add(chl.CHGUID);
                    // Each entry starts from the name, description and plugin guid that DFSM
                    // stores for the channel.
                    xmlc = new DigitalFrame.XMLModule.XMLChannelInfo();
                    xmlc.id = chl.CHGUID;
                    xmlc.name = chl.Name;
                    xmlc.description = chl.Description;
                    xmlc.pluginguid = chl.PluginGUID;
                    if (xmlc.id == channelinfo.CHGUID) {
                        xmlc.name = channelinfo.Name;
                        xmlc.description = channelinfo.Description;
                        // The current channel's mode number is taken from mp, the plugin instance
                        // used for this download.
                        xmlc.modenumber = mp.getModeNumber().ToString();
                    }
                    else if (chl.PluginGUID != null && Plugins.ContainsKey(chl.PluginGUID)) {
                        xmlc.modenumber = ((DigitalFrame.PluginInterface.DFPlugin)Plugins[chl.PluginGUID]).getModeNumber().ToString();
                    }
                    else {
                        xmlc.modenumber = chl.ModeNumber.ToString();
                    }
                    lstchlxml.Add(xmlc);

                }

            }
            xmlmp.ChannelInfoList = lstchlxml;
            xmlmp.IsCommand = false;
            xmlmp.IsResponse = false;

            try {
                // SetChannelCollection writes ChannelInfoList to the channels.xml named above. On
                // failure, the root checks decide whether to report and stop. If the root and the
                // folder exist and the folder is not read-only, the thread goes on.
                xmlmp.SetChannelCollection();
            }
            catch (System.Exception ex) {
                // 檢查是否有寫入權限
                DirectoryInfo dia = new DirectoryInfo(general.DownloadPath);
                if (!dia.Root.Exists) {
                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                    return;
                }
                else if (dia.Exists) {
                    if (dia.Attributes == FileAttributes.ReadOnly) {
                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        return;
                    }
                }
                else {
                    nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                    if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                        if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        }
                        else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        }
                        else {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        }
                        return;
                    }
                }
            }

            // The channel folder must exist before albums.xml is written. Failure ends the thread
            // silently.
            nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath + channelinfo.CHGUID);
            switch (nRet) {
                case DFGF_RetCode.RET_SUCCESS:
                    break;
                case DFGF_RetCode.RET_NO_ACCESS_AUTHORITY:
                    return;
                case DFGF_RetCode.RET_INSUFFICIENT_FREESPACE:
                    return;
                default:
                    return;
            }

            xmlmp.AlbumFileName = general.DownloadPath + channelinfo.CHGUID + "\\albums.xml";
            //暫存 所有albums
            List<DigitalFrame.XMLModule.XMLAlbumInfo> lstalxml = new List<DigitalFrame.XMLModule.XMLAlbumInfo>();
            List<DigitalFrame.XMLModule.XMLAlbumInfo> lstal2xml = new List<DigitalFrame.XMLModule.XMLAlbumInfo>();
            // Without an existing albums.xml, the merged list holds only this download's albums.
            FileInfo fi = new FileInfo(xmlmp.AlbumFileName);
            if (fi.Exists) {
                lstal2xml = xmlmp.GetAlbumCollection();
            }
            lstalxml.AddRange(lstal2xml);
            // Album entries are merged by id. Stored albums not in this download keep their
            // entries, and matching ones are replaced with the current guid, account, title and
            // description.
            foreach (DigitalFrame.StructureDefine.AlbumInfo chl in aiccopy) {
                // Removal works on lstalxml while the loop walks the unchanged lstal2xml. For
                // example, stored A with guid g1 and B with guid g2, together with downloaded B
                // and C, give A with g1, B with g2 reused, and C with its new guid.
                foreach (DigitalFrame.XMLModule.XMLAlbumInfo xmlt in lstal2xml) {
                    if (chl.Id == xmlt.id) {
                        lstalxml.Remove(xmlt);
                    }
                }

                xmlp = new DigitalFrame.XMLModule.XMLAlbumInfo();
                xmlp.id = chl.Id;
                xmlp.guid = chl.AlbumGUID;
                xmlp.account = chl.Account;
                xmlp.name = chl.Title;
                xmlp.description = chl.Description;

                lstalxml.Add(xmlp);
            }
            xmlmp.AlbumInfoList = lstalxml;
            xmlmp.IsCommand = false;
            xmlmp.IsResponse = false;
            try {
                // SetAlbumCollection writes AlbumInfoList to albums.xml. A failure goes through
                // the same root checks as the channels.xml write.
                xmlmp.SetAlbumCollection();
            }
            catch (System.Exception ex) {
                // 檢查是否有寫入權限
                DirectoryInfo dia = new DirectoryInfo(general.DownloadPath);
                if (!dia.Root.Exists) {
                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                    return;
                }
                else if (dia.Exists) {
                    if (dia.Attributes == FileAttributes.ReadOnly) {
                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        return;
                    }
                }
                else {
                    nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                    if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                        if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        }
                        else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        }
                        else {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        }
                        return;
                    }
                }
            }
            // The total is taken again from pic_tmp, which ProcessDownloadPhotos may have replaced
            // through the ref argument.
            channelinfo.DownloadTotalPhoto = pic_tmp.Length;

            int tmpCurrentDownloadCount = 0;
            int tmpCurrentDownloadCount3 = 0;
            string str2 = "";
            // pic_tmp2 holds the clone of the most recently retrieved photo, and its Image is what
            // gets saved.
            DigitalFrame.StructureDefine.PhotoInfo pic_tmp2 = new DigitalFrame.StructureDefine.PhotoInfo();
            // hashtmp carries progress for skipped and zero-byte photos, and hashtmp2 carries
            // progress after a save attempt. Each keeps one entry for the channel, which is
            // overwritten for every photo.
            Hashtable hashtmp = new Hashtable();
            Hashtable hashtmp2 = new Hashtable();
            // tmpPi2 is used only to remember the album guid of the previous photo.
            DigitalFrame.StructureDefine.PhotoInfo tmpPi2 = new DigitalFrame.StructureDefine.PhotoInfo();
            // lstPhotos2 is the full photos.xml content of the current album. lstPhotosp is a
            // fresh copy of it that is handed to xmlmp for each write.
            List<DigitalFrame.XMLModule.XMLPhotoInfo> lstPhotos2 = new List<DigitalFrame.XMLModule.XMLPhotoInfo>();
            lstPhotosp = new List<DigitalFrame.XMLModule.XMLPhotoInfo>();
            // The ids of the photos in this download are gathered once. They are used to filter
            // each photos.xml when its album is first reached.
            List<string> lstIDPhotoTmp = new List<string>();
            //(因用GetAlbumPhotos可抓到Layout清除掉的Photos, 改成把目前有哪些相片Id收集到list方便比對)
            foreach (DigitalFrame.StructureDefine.PhotoInfo pip in pic_tmp)
            {
                // Ids from every album go into one list. A stored entry is therefore dropped from
                // an album's photos.xml if its id appears in any album of this download.
                lstIDPhotoTmp.Add(pip.Id);
            }
            // 進行實際下載
            foreach (DigitalFrame.StructureDefine.PhotoInfo pip in pic_tmp) {
                // Checked before each photo, so a pause or cancel takes effect between photos and
                // not in the middle of a save.
                if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                {
                    if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                    {
                        // 取消下載執行續
                        return;
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                    {
                        while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                    {
                        // 取消下載執行續
                        return;
                    }
                }
                // The first photo of each album triggers a rewrite of that album's photos.xml.
                // Only entries whose ids are missing from the current photo list are kept.
                // lstPhotos2 then starts out holding these kept entries, and later entries for
                // this album are appended to it. This relies on pic_tmp keeping the photos of one
                // album together; interleaved albums would rewrite the file again each time the
                // album changes. tmpPi2 starts as a new PhotoInfo, so the first photo always
                // counts as a change of album.
                if (tmpPi2.AlbumGUID != pip.AlbumGUID) {
                    lstPhotos2.Clear();
                    xmlmp.PhotoFileName = general.DownloadPath + channelinfo.CHGUID + "\\" + pip.AlbumGUID + "\\photos.xml";
                    xmlmp.IsCommand = false;
                    xmlmp.IsResponse = false;
                    //(刪掉相簿資料夾裡沒有被更新到的相片檔之photo id)
                    FileInfo fiPhotos = new FileInfo(xmlmp.PhotoFileName);
                    List<DigitalFrame.XMLModule.XMLPhotoInfo> lstPhotosCopy = new List<DigitalFrame.XMLModule.XMLPhotoInfo>();
                    lstPhotospt = new List<DigitalFrame.XMLModule.XMLPhotoInfo>();
                    if (fiPhotos.Exists) {
                        lstPhotospt = xmlmp.GetPhotoCollection();
                    }
                    lstPhotosCopy.AddRange(lstPhotospt);
                    // For example, a photos.xml with ids 1, 2 and 3 and a download containing 2, 3
                    // and 4 keeps only 1. Entries for 2, 3 and 4 are added again as those photos
                    // are processed.
                    for (kk = 0; kk < lstPhotosCopy.Count; kk++)
                    {
                        if (!lstIDPhotoTmp.Contains(lstPhotosCopy[kk].id))
                        {
                            lstPhotos2.Add(lstPhotosCopy[kk]);
                        }
                    }
                    lstPhotosCopy.Clear();
                    // The write gets its own copy, so later appends to lstPhotos2 go into the next
                    // write and not into this list.
                    lstPhotosCopy.AddRange(lstPhotos2.ToArray());

                    try {
                        xmlmp.PhotoInfoList = lstPhotosCopy;
                        // The pruned list is written before any photo of the album is fetched. If
                        // the thread stops partway through the album, photos.xml lists only the
                        // kept entries and the photos handled so far.
                        xmlmp.SetPhotoCollection();
                    }
                    catch (System.Exception ex) {
                        // 檢查是否有寫入權限
                        DirectoryInfo dia = new DirectoryInfo(general.DownloadPath);
                        if (!dia.Root.Exists) {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            return;
                        }
                        else if (dia.Exists) {
                            if (dia.Attributes == FileAttributes.ReadOnly) {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                return;
                            }
                        }
                        else {
                            nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                            if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                                if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                }
                                else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                }
                                else {
                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                }
                                return;
                            }
                            
                        }
                    }
                }

                // 紀錄上一次目前相簿的guid
                tmpPi2.AlbumGUID = pip.AlbumGUID;
                // 判斷照片是否已下載
                if (DigitalFrame.GeneralFunction.DFGeneralFunction.CheckImageExist(pip.SavePath + pip.Id + pip.Ext)) {
                    // DownloadCount

                    for (kj2 = 0; kj2 < aiccopy.Count; kj2++) {
                        // The album entry is found by folder guid, which must match the AlbumGUID
                        // carried by the photo.
                        if (aiccopy[kj2].AlbumGUID == pip.AlbumGUID) {
                            // Each album's progress counter restarts at zero when the album
                            // changes, then goes up by one per photo, whether the photo was
                            // skipped, empty, failed or saved. tmpCurrentDownloadCount3 is the
                            // running total for the whole channel. Both counters rely on photos
                            // arriving grouped by album.
                            if (str2 != pip.AlbumGUID) {
                                tmpCurrentDownloadCount = 0;
                                str2 = pip.AlbumGUID;
                            }
                            tmpCurrentDownloadCount++;
                            aiccopy[kj2].CurrentDownloadCount = tmpCurrentDownloadCount;
                            break;
                        }
                    }

                    // The channel-wide count is copied to channelinfo, which travels as the key of
                    // the progress table.
                    tmpCurrentDownloadCount3++;
                    channelinfo.DownloadCurrentPhoto = tmpCurrentDownloadCount3;

                    // The same channelinfo object is the key each time, so the entry is replaced
                    // instead of added again.
                    if (hashtmp.ContainsKey(channelinfo)) {
                        hashtmp[channelinfo] = aiccopy;
                    }
                    else {
                        hashtmp.Add(channelinfo, aiccopy);
                    }

                    // If the channel has left DownloadList (for example, it was removed while
                    // downloading), the thread reports and ends.
                    ki = this.DownloadList.SearchIndexbyChannelGUID(channelinfo.CHGUID);
                    if (ki == -1) {
                        this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY, channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                        return;
                    }


                    // The list entry's current count is seeded only while it is still zero. After
                    // that, the host side owns the value.
                    if (tmpCurrentDownloadCount3 != 0 && this.DownloadList[ki].DownloadCurrentPhoto == 0) {
                        this.DownloadList[ki].DownloadCurrentPhoto = tmpCurrentDownloadCount3;
                    }

                    // The progress message carries hashtmp with the updated album counter and
                    // channel count.
                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DOWNLOAD_START, hashtmp, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);

                    // photos.xml is addressed through the photo's own album folder, which is the
                    // same file that was pruned at the start of the album.
                    xmlmp.PhotoFileName = general.DownloadPath + channelinfo.CHGUID + "\\" + pip.AlbumGUID + "\\photos.xml";
                    xmlmp.IsCommand = false;
                    xmlmp.IsResponse = false;
                    // photo xml
                    xmlpt = new DigitalFrame.XMLModule.XMLPhotoInfo();
                    xmlpt.id = pip.Id;
                    xmlpt.name = pip.Title;
                    xmlpt.description = pip.Description;
                    // The stored description falls back to the title, and to "No Description" when
                    // both are empty.
                    if (pip.Description == null || pip.Description == "") {
                        xmlpt.description = pip.Title;
                    }
                    // For example, a Title of "Beach" with an empty Description stores "Beach". A
                    // null Title with an empty Description stores "No Description".
                    if (xmlpt.description == null || xmlpt.description == string.Empty) {
                        if (pip.Title == null || pip.Title == "") {
                            xmlpt.description = "No Description";
                        }
                    }
                    lstPhotos2.Add(xmlpt);
                    lstPhotosp.Clear();
                    // lstPhotos2 grows by one entry and the whole file is written again. An album
                    // of 50 saved or skipped photos therefore rewrites its photos.xml 50 times,
                    // plus once at the start of the album.
                    lstPhotosp.AddRange(lstPhotos2.ToArray());
                    try {
                        xmlmp.PhotoInfoList = lstPhotosp;
                        xmlmp.SetPhotoCollection();
                    }
                    catch (System.Exception ex) {
                        // 檢查是否有寫入權限
                        DirectoryInfo dia = new DirectoryInfo(general.DownloadPath);
                        if (!dia.Root.Exists) {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            return;
                        }
                        else if (dia.Exists) {
                            if (dia.Attributes == FileAttributes.ReadOnly) {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                return;
                            }
                        }
                        else {
                            nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                            if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                                if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                }
                                else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                }
                                else {
                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                }
                                return;
                            }

                        }
                    }
                    // Skipped photos do not wait the 300 ms and do not reach the counting block at
                    // the end of the loop.
                    continue;
                }
                // 下載實際照片

                photoslt = new DigitalFrame.StructureDefine.PhotoInfo();
                try {
                    // RetrievePhoto gets clones of both the channel and the photo. The returned
                    // PhotoInfo carries the image bytes in Bmp and the SavePath used by both saves
                    // below.
                    photoslt = mp.RetrievePhoto(channelinfo.Clone(), pip.Clone());

                    // Checked after the fetch and before the bytes are processed.
                    if (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID))
                    {
                        if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Cancel)
                        {
                            // 取消下載執行續
                            return;
                        }
                        else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                        {
                            while (DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(channelinfo.CHGUID) && (ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Pause)
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
                        }
                        else if ((ThreadStatus)DownloadThreadStatus[channelinfo.CHGUID] == ThreadStatus.Reget)
                        {
                            // 取消下載執行續
                            return;
                        }
                    }

                    // 有圖檔大小為 0 者， photo list 會出現錯置情形
                    if (photoslt.Bmp.Length == 0) {
                        // DownloadCount

                        for (kii = 0; kii < aiccopy.Count; kii++) {
                            if (aiccopy[kii].AlbumGUID == pip.AlbumGUID) {
                                if (str2 != pip.AlbumGUID) {
                                    tmpCurrentDownloadCount = 0;
                                    str2 = pip.AlbumGUID;
                                }
                                tmpCurrentDownloadCount++;
                                aiccopy[kii].CurrentDownloadCount = tmpCurrentDownloadCount;
                                break;
                            }
                        }

                        tmpCurrentDownloadCount3++;
                        channelinfo.DownloadCurrentPhoto = tmpCurrentDownloadCount3;

                        if (hashtmp.ContainsKey(channelinfo)) {
                            hashtmp[channelinfo] = aiccopy;
                        }
                        else {
                            hashtmp.Add(channelinfo, aiccopy);
                        }

                        // As in the skip path, losing the DownloadList entry ends the thread.
                        ki = this.DownloadList.SearchIndexbyChannelGUID(channelinfo.CHGUID);
                        if (ki == -1) {
                            this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY, channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                            return;
                        }
                        if (tmpCurrentDownloadCount3 != 0 && this.DownloadList[ki].DownloadCurrentPhoto == 0) {
                            this.DownloadList[ki].DownloadCurrentPhoto = tmpCurrentDownloadCount3;
                        }
                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DOWNLOAD_START, hashtmp, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                        continue;
                    }
                    // Only for this plugin GUID, an extra 800x480 copy is requested from the
                    // plugin (the 90 passed with the size is part of that request), turned 270
                    // degrees and saved next to the photo with a "_V.jpg" suffix. Any failure here
                    // is ignored, so the main photo is still saved.
                    if (mp.PluginGUID == "{60595777-5B25-4924-B892-BCC6BF56B1D3}") {
                        try {
                            byte[] bmp3 = mp.ProcessPhoto(channelinfo, 90, 800, 480, photoslt);
                            // Convert2Image decodes the bytes that the plugin returned for the
                            // extra size.
                            System.Drawing.Image img_800 = this.Convert2Image(bmp3);
                            img_800.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                            img_800.Save(photoslt.SavePath + pip.Id + "_V.jpg", this.m_imagecodec, this.m_imagequality);
                            img_800.Dispose();
                        }
                        catch (System.Exception ex) {
                        }
                    }
                    // The bytes are decoded here and the result is thrown away at once. If
                    // decoding throws, the catch below counts the photo without saving it.
                    image2 = this.Convert2Image(photoslt.Bmp);
                    image2.Dispose();

                    // pic_tmp2 is a clone of the returned photo and is what the rest of the loop
                    // edits and saves.
                    pic_tmp2 = photoslt.Clone();

                    // The raw bytes are released after cloning, so only pic_tmp2 holds the data
                    // from here on. Its Bmp is emptied later, before saving.
                    Array.Resize<byte>(ref photoslt.Bmp, 0);
                    if (photoslt.Image != null) {
                        photoslt.Image.Dispose();
                    }

                    // Array.Resize gave photoslt a new empty array, so the clone's Bmp still holds
                    // the bytes even if it shares the original array. The Image is decoded again
                    // from those bytes.
                    pic_tmp2.Image = this.Convert2Image(pic_tmp2.Bmp);
                    // The image is scaled down to fit within 1200x1200 before the EXIF changes and
                    // the save, so the saved JPEG and the metadata both belong to the scaled
                    // image.
                    pic_tmp2.Image = DigitalFrame.ImageModule.ImageModule.ScaleImagedown2(pic_tmp2.Image, new System.Windows.Size(1200, 1200));

                    if (pic_tmp2.Image.PropertyItems.Length > 0) {
                        // The rotated result replaces the scaled image. Images without any
                        // property items are left unrotated.
                        pic_tmp2.Image = DFGeneralFunction.RotateImagebyEXIF(pic_tmp2.Image);
                    }

                    // After RotateImagebyEXIF has turned the pixels upright, the orientation tag
                    // 0x0112 (type 3, SHORT) is set to 1 (normal). This stops viewers from
                    // rotating the picture a second time. Only the first value byte is written.
                    // The loop stops after the first matching tag, and a failed write is ignored.
                    foreach (PropertyItem tmppropertyItem in pic_tmp2.Image.PropertyItems) {
                        if (tmppropertyItem.Id == 0x0112 && tmppropertyItem.Type == 3) {
                            tmppropertyItem.Value[0] = Convert.ToByte(1);
                            try {
                                pic_tmp2.Image.SetPropertyItem(tmppropertyItem);
                                break;
                            }
                            catch (System.Exception ex) {
                                break;
                            }
                        }
                    }

                    // When the service supplies a date, it is written as EXIF DateTimeOriginal
                    // (0x9003): ASCII (type 2) in the form "yyyy:MM:dd HH:mm:ss" plus a
                    // terminating NUL, 20 bytes in all. Any existing 0x9003 item is removed first.
                    // If the date does not parse, the item keeps the value it was given when it
                    // was created or borrowed.
                    if (pic_tmp2.DateTime != null && pic_tmp2.DateTime != String.Empty) {

                        tmppropertyItemClone = CreatePropertyItem();

                        try {
                            // CreatePropertyItem may return null. An existing property item of the
                            // image is then reused as the carrier, because PropertyItem has no
                            // public constructor. Its Id, Type, Len and Value are all overwritten
                            // below. If the image has no items either, the carrier stays null, and
                            // the catch blocks swallow the failed steps, so no date is written.
                            if (tmppropertyItemClone == null && pic_tmp2.Image.PropertyItems != null && pic_tmp2.Image.PropertyItems.Length > 0) {
                                tmppropertyItemClone = pic_tmp2.Image.PropertyItems[0];
                            }
                        }
                        catch (System.Exception ex) {
                        }

                        try {
                            // The Id is set first so that an old 0x9003 item can be removed before
                            // the new one is set. RemovePropertyItem throws when the item is
                            // absent, and that throw is ignored.
                            tmppropertyItemClone.Id = 0x9003;
                            try {
                                pic_tmp2.Image.RemovePropertyItem(tmppropertyItemClone.Id);
                            }
                            catch (System.Exception) {
                            }
                        }
                        catch ( Exception ex ) {
                        }

                        try {
                            datevalue = Convert.ToDateTime(pic_tmp2.DateTime);
                            // Convert.ToDateTime parses with the current culture. The d2 format
                            // only sets a minimum width, so a month of 5 becomes 05 and the year
                            // keeps all four digits.
                            dates = String.Format("{0:d2}:{1:d2}:{2:d2} {3:d2}:{4:d2}:{5:d2}", datevalue.Year, datevalue.Month, datevalue.Day, datevalue.Hour, datevalue.Minute, datevalue.Second);
                            tmppropertyItemClone.Value = System.Text.Encoding.ASCII.GetBytes(dates + '\0');
                        }
                        catch ( Exception ex ) {
                        }

                        try {
                            tmppropertyItemClone.Type = 2;
                            // Len is set to the byte count of the value just built before the item
                            // is stored on the image.
                            tmppropertyItemClone.Len = tmppropertyItemClone.Value.Length;
                            pic_tmp2.Image.SetPropertyItem(tmppropertyItemClone);
                        }
                        catch ( Exception ex ) {
                        }
                    }
                }
                catch ( Exception ex ) {
                    // A failure anywhere from the fetch to the EXIF edits lands here. After the
                    // root checks, the photo is counted, but no progress message is sent and
                    // channelinfo.DownloadCurrentPhoto is left as it was. The loop then moves to
                    // the next photo.
                    Console.WriteLine("QQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQQ");
                    // 檢查是否有寫入權限
                    DirectoryInfo dia = new DirectoryInfo(general.DownloadPath);
                    if (!dia.Root.Exists) {
                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                        return;
                    }
                    else if (dia.Exists) {
                        if (dia.Attributes == FileAttributes.ReadOnly) {
                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            return;
                        }
                    }
                    else {
                        nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                        if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                            if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            }
                            else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            }
                            else {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                            }
                            return;
                        }
                    }

                    // DownloadCount
                    for (int kc2 = 0; kc2 < aiccopy.Count; kc2++) {
                        if (aiccopy[kc2].AlbumGUID == pic_tmp2.AlbumGUID) {
                            if (str2 != pip.AlbumGUID) {
                                tmpCurrentDownloadCount = 0;
                                str2 = pip.AlbumGUID;
                            }
                            tmpCurrentDownloadCount++;
                            aiccopy[kc2].CurrentDownloadCount = tmpCurrentDownloadCount;
                            break;
                        }
                    }

                    tmpCurrentDownloadCount3++;
                    // pic_tmp2's bytes are dropped before the loop moves to the next photo.
                    Array.Resize<byte>(ref pic_tmp2.Bmp, 0);
                    continue;
                }

                // pic_tmp2 keeps the previous photo's clone if this iteration never reassigned it.
                // An empty Bmp here is counted the same way as a skipped photo.
                if (pic_tmp2.Bmp == null || pic_tmp2.Bmp.Length == 0) {
                    // DownloadCount

                    for (int kl = 0; kl < aiccopy.Count; kl++) {
                        if (aiccopy[kl].AlbumGUID == pic_tmp2.AlbumGUID) {
                            if (str2 != pip.AlbumGUID) {
                                tmpCurrentDownloadCount = 0;
                                str2 = pip.AlbumGUID;
                            }
                            tmpCurrentDownloadCount++;
                            aiccopy[kl].CurrentDownloadCount = tmpCurrentDownloadCount;
                            break;
                        }
                    }

                    tmpCurrentDownloadCount3++;
                }
                else
                {
                    // Saving is tried in steps. First comes a normal save. After a failure come a
                    // free-space test and a save with metadata trimmed or stripped, and last comes
                    // a save with all metadata stripped. Each successful save adds one photos.xml
                    // entry.
                    try {
                        Array.Resize<byte>(ref pic_tmp2.Bmp, 0);

                        if (pic_tmp2.Image.PropertyItems != null && pic_tmp2.Image.PropertyItems.Length > 0) {
                            try {
                                // The first property item is written back before saving. A failure
                                // here is ignored, so the save still proceeds.
                                pic_tmp2.Image.SetPropertyItem(pic_tmp2.Image.PropertyItems[0]);
                            }
                            catch (System.Exception ex) {
                            }
                        }

                        // The JPEG is named pip.Id + ".jpg" inside the returned photo's SavePath,
                        // using the form's codec and quality settings.
                        try {
                            // photos.xml is written only after the JPEG has been saved, so an
                            // entry is added only for a file that was written.
                            pic_tmp2.Image.Save(pic_tmp2.SavePath + pip.Id + ".jpg", m_imagecodec, m_imagequality);

                            xmlmp.PhotoFileName = general.DownloadPath + channelinfo.CHGUID + "\\" + pip.AlbumGUID + "\\photos.xml";
                            //photo xml
                            xmlmp.IsCommand = false;
                            xmlmp.IsResponse = false;

                            xmlpts = new DigitalFrame.XMLModule.XMLPhotoInfo();
                            // The entry's id, title and description come from the returned photo,
                            // while the file name uses pip.Id.
                            xmlpts.id = photoslt.Id;
                            xmlpts.name = photoslt.Title;
                            xmlpts.description = photoslt.Description;
                            if (photoslt.Description == null || photoslt.Description == "") {
                                xmlpts.description = photoslt.Title;
                            }
                            if (xmlpts.description == null || xmlpts.description == string.Empty) {
                                if (photoslt.Title == null || photoslt.Title == "") {
                                    xmlpts.description = "No Description";
                                }
                            }

                            Console.WriteLine(xmlpts.description);

                            lstPhotos2.Add(xmlpts);
                            // As in the skip path, the album's photos.xml is rewritten with one
                            // more entry.
                            lstPhotosp.Clear();
                            lstPhotosp.AddRange(lstPhotos2.ToArray());
                            try {
                                xmlmp.PhotoInfoList = lstPhotosp;
                                xmlmp.SetPhotoCollection();
                            }
                            catch (System.Exception ex) {
                                // 檢查是否有寫入權限
                                DirectoryInfo dia = new DirectoryInfo(general.DownloadPath);
                                if (!dia.Root.Exists) {
                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                    return;
                                }
                                else if (dia.Exists) {
                                    if (dia.Attributes == FileAttributes.ReadOnly) {
                                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                        return;
                                    }
                                }
                                else {
                                    nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                                    if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                                        if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                        }
                                        else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                        }
                                        else {
                                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                        }
                                        return;
                                    }

                                }
                            }
                        }
                        catch ( Exception ex ) {
                            // The failed save goes through the root checks. When the folder exists
                            // and is not read-only, the free-space test below runs before any
                            // retry.
                            DirectoryInfo dia = new DirectoryInfo(general.DownloadPath);
                            if (!dia.Root.Exists) {
                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                return;
                            }
                            else if (dia.Exists) {
                                if (dia.Attributes == FileAttributes.ReadOnly) {
                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                    return;
                                }
                                // The image is encoded into memory only to learn its JPEG size,
                                // which is then compared with the drive's free space. Running out
                                // of room is reported as UC_STORAGE_NOT_ENOUGH and ends the
                                // thread. Otherwise the stripped-metadata retries below go ahead.
                                System.IO.MemoryStream tmpMStream = new MemoryStream();
                                pic_tmp2.Image.Save( tmpMStream, m_imagecodec, m_imagequality );
                                // DriveInfo is built from the root of the download path, so the
                                // free space measured is that of the drive holding the downloads.
                                System.IO.DriveInfo tmpDrive = new DriveInfo( dia.Root.Name );

                                if ( tmpDrive.TotalFreeSpace < tmpMStream.Length ) {// 磁碟空間不夠了
                                    SendMsgExToDFTM( (UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null );
                                    tmpMStream.Dispose();
                                    return;
                                }
                                else {
                                    tmpMStream.Dispose();
                                }
                            }
                            else {
                                nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                                if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                                    if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                    }
                                    else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                    }
                                    else {
                                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                    }
                                    return;
                                }
                                
                            }
                            try {
                                // This is the fallback after a failed save. The free space on the
                                // drive is checked first. Then, if the image has more than 40
                                // property items, items from index 40 upward are removed and the
                                // save is tried again, keeping the first 40 tags. Otherwise every
                                // property item is removed before saving. If that attempt throws,
                                // a final pass strips all metadata and saves once more.
                                if ( pic_tmp2.Image.PropertyItems != null && pic_tmp2.Image.PropertyItems.Length > 40 ) {// 照片超過 64K
                                    // The loop runs from the highest index down and reads
                                    // PropertyIdList again on each pass, so a removal does not
                                    // shift an index that is still to be visited. For example, 55
                                    // items lose indexes 54 to 40, which leaves 40. A failed
                                    // removal is skipped.
                                    for ( int ii = pic_tmp2.Image.PropertyItems.Length - 1; ii >= 40; ii-- ) {
                                        try {
                                            pic_tmp2.Image.RemovePropertyItem( pic_tmp2.Image.PropertyIdList[ ii ] );
                                        }
                                        catch ( Exception ) {
                                        }
                                    }

                                    // The first remaining item is set again before the retry save.
                                    pic_tmp2.Image.SetPropertyItem( pic_tmp2.Image.PropertyItems[ 0 ] );
                                    // The retry writes to the same path as the first save.
                                    pic_tmp2.Image.Save( pic_tmp2.SavePath + pip.Id + ".jpg", m_imagecodec, m_imagequality );

                                    xmlmp.PhotoFileName = general.DownloadPath + channelinfo.CHGUID + "\\" + pip.AlbumGUID + "\\photos.xml";
                                    //photo xml
                                    xmlmp.IsCommand = false;
                                    xmlmp.IsResponse = false;

                                    xmlpt2 = new DigitalFrame.XMLModule.XMLPhotoInfo();
                                    // In this retry the entry takes its id, title and description
                                    // from pip, while the fallback tests read photoslt.
                                    xmlpt2.id = pip.Id;
                                    xmlpt2.name = pip.Title;
                                    xmlpt2.description = pip.Description;

                                    if ( photoslt.Description == null || photoslt.Description == "" ) {
                                        xmlpt2.description = photoslt.Title;
                                    }

                                    if ( xmlpt2.description == null || xmlpt2.description == String.Empty ) {
                                        if ( photoslt.Title == null || photoslt.Title == "" ) {
                                            xmlpt2.description = "No Description";
                                        }
                                    }

                                    lstPhotos2.Add( xmlpt2 );
                                    lstPhotosp.Clear();
                                    lstPhotosp.AddRange( lstPhotos2.ToArray() );
                                    try {
                                        xmlmp.PhotoInfoList = lstPhotosp;
                                        xmlmp.SetPhotoCollection();
                                    }
                                    catch (System.Exception) {
                                        // 檢查是否有寫入權限
                                        DirectoryInfo dia2 = new DirectoryInfo(general.DownloadPath);
                                        if (!dia2.Root.Exists) {
                                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                            return;
                                        }
                                        else if (dia2.Exists) {
                                            if (dia2.Attributes == FileAttributes.ReadOnly) {
                                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                return;
                                            }
                                        }
                                        else {
                                            nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                                            if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                                                if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                }
                                                else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                }
                                                else {
                                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                }
                                                return;
                                            }

                                        }
                                    }
                                }
                                else {
                                    if ( pic_tmp2.Image.PropertyItems != null ) {
                                        // Every property item is removed, highest index first,
                                        // before this retry.
                                        for ( int ii = pic_tmp2.Image.PropertyItems.Length - 1; ii >= 0; ii-- ) {
                                            try {
                                                pic_tmp2.Image.RemovePropertyItem( pic_tmp2.Image.PropertyIdList[ ii ] );
                                            }
                                            catch ( Exception ) {
                                            }
                                        }
                                    }

                                    try {
                                        // If this save throws, the empty catch lets the loop go
                                        // on. The photo is then counted with no file and no
                                        // photos.xml entry.
                                        pic_tmp2.Image.Save( pic_tmp2.SavePath + pip.Id + ".jpg", m_imagecodec, m_imagequality );

                                        xmlmp.PhotoFileName = general.DownloadPath + channelinfo.CHGUID + "\\" + pip.AlbumGUID + "\\photos.xml";
                                        //photo xml
                                        xmlmp.IsCommand = false;
                                        xmlmp.IsResponse = false;

                                        xmlpt2t = new DigitalFrame.XMLModule.XMLPhotoInfo();
                                        xmlpt2t.id = photoslt.Id;
                                        xmlpt2t.name = photoslt.Title;
                                        xmlpt2t.description = photoslt.Description;
                                        if ( photoslt.Description == null || photoslt.Description == "" ) {
                                            xmlpt2t.description = photoslt.Title;
                                        }

                                        if ( xmlpt2t.description == null || xmlpt2t.description == String.Empty ) {
                                            if ( photoslt.Title == null || photoslt.Title == "" ) {
                                                xmlpt2t.description = "No Description";
                                            }
                                        }

                                        lstPhotos2.Add( xmlpt2t );
                                        lstPhotosp.Clear();
                                        lstPhotosp.AddRange( lstPhotos2.ToArray() );
                                        try {
                                            xmlmp.PhotoInfoList = lstPhotosp;
                                            xmlmp.SetPhotoCollection();
                                        }
                                        catch (System.Exception) {
                                            // 檢查是否有寫入權限
                                            DirectoryInfo dia2 = new DirectoryInfo(general.DownloadPath);
                                            if (!dia2.Root.Exists) {
                                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                return;
                                            }
                                            else if (dia2.Exists) {
                                                if (dia2.Attributes == FileAttributes.ReadOnly) {
                                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                    return;
                                                }
                                            }
                                            else {
                                                nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                                                if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                                                    if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                    }
                                                    else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                    }
                                                    else {
                                                        SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                    }
                                                    return;
                                                }

                                            }

                                        }
                                    }
                                    catch ( Exception ) {
                                    }
                                }
                            }
                            catch ( Exception ) {
                                // Reached when a step of the trimmed retry throws. All metadata is
                                // stripped and the save is tried once more.
                                if ( pic_tmp2.Image.PropertyItems != null ) {
                                    for ( int ii = pic_tmp2.Image.PropertyItems.Length - 1; ii >= 0; ii-- ) {
                                        try {
                                            pic_tmp2.Image.RemovePropertyItem( pic_tmp2.Image.PropertyIdList[ ii ] );
                                        }
                                        catch ( Exception ) {
                                        }
                                    }
                                }

                                try {
                                    // A throw here is also ignored, which leaves the photo without
                                    // a file but still counted below.
                                    pic_tmp2.Image.Save( pic_tmp2.SavePath + pip.Id + ".jpg", m_imagecodec, m_imagequality );

                                    xmlmp.PhotoFileName = general.DownloadPath + channelinfo.CHGUID + "\\" + pip.AlbumGUID + "\\photos.xml";
                                    //photo xml
                                    xmlmp.IsCommand = false;
                                    xmlmp.IsResponse = false;

                                    xmlpt3 = new DigitalFrame.XMLModule.XMLPhotoInfo();
                                    xmlpt3.id = photoslt.Id;
                                    xmlpt3.name = photoslt.Title;
                                    xmlpt3.description = photoslt.Description;
                                    if ( photoslt.Description == null || photoslt.Description == "" ) {
                                        xmlpt3.description = photoslt.Title;
                                    }

                                    if ( xmlpt3.description == null || xmlpt3.description == String.Empty ) {
                                        if ( photoslt.Title == null || photoslt.Title == "" ) {
                                            xmlpt3.description = "No Description";
                                        }
                                    }

                                    lstPhotos2.Add( xmlpt3 );
                                    lstPhotosp.Clear();
                                    lstPhotosp.AddRange( lstPhotos2.ToArray() );
                                    try {
                                        xmlmp.PhotoInfoList = lstPhotosp;
                                        xmlmp.SetPhotoCollection();
                                    }
                                    catch (System.Exception) {
                                        // 檢查是否有寫入權限
                                        DirectoryInfo dia2 = new DirectoryInfo(general.DownloadPath);
                                        if (!dia2.Root.Exists) {
                                            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_FAIL, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                            return;
                                        }
                                        else if (dia2.Exists) {
                                            if (dia2.Attributes == FileAttributes.ReadOnly) {
                                                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                return;
                                            }
                                        }
                                        else {
                                            nRet = DFGeneralFunction.CheckDirectory(general.DownloadPath);
                                            if (nRet != (UInt32)DFGF_RetCode.RET_SUCCESS) {
                                                if (nRet == (UInt32)DFGF_RetCode.RET_INSUFFICIENT_FREESPACE) {
                                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_STORAGE_NOT_ENOUGH, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                }
                                                else if (nRet == (UInt32)DFGF_RetCode.RET_NO_ACCESS_AUTHORITY) {
                                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_WRITE_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                }
                                                else {
                                                    SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_READ_ERROR, null, (UInt32)DF_AppID.AP_ID_DF_TASK_MANAGER, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null);
                                                }
                                                return;
                                            }

                                        }
                                    }
                                }
                                catch ( Exception ) {
                                }
                            }
                        }

                        // The scaled image is released after every save path.
                        pic_tmp2.Image.Dispose();

                    }
                    catch ( Exception xx ) {
                        Console.WriteLine( "Error about download Message is" + xx.Message );
                        // An unexpected error while saving is reported with the channel attached
                        // and ends the thread.
                        this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY, channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                        return;
                    }
                }
                // DownloadCount

                for (int kc3 = 0; kc3 < aiccopy.Count; kc3++) {
                    if (aiccopy[kc3].AlbumGUID == pic_tmp2.AlbumGUID) {
                        if (str2 != pip.AlbumGUID) {
                            tmpCurrentDownloadCount = 0;
                            str2 = pip.AlbumGUID;
                        }
                        tmpCurrentDownloadCount++;
                        aiccopy[kc3].CurrentDownloadCount = tmpCurrentDownloadCount;
                        break;
                    }
                }

                tmpCurrentDownloadCount3++;
                // channelinfo carries the channel-wide count in the progress message.
                channelinfo.DownloadCurrentPhoto = tmpCurrentDownloadCount3;

                // hashtmp2 is kept apart from hashtmp, which the skip and zero-byte paths use.
                // Both hold the same channel key and the same aiccopy value.
                if (hashtmp2.ContainsKey(channelinfo)) {
                    hashtmp2[channelinfo] = aiccopy;
                }
                else {
                    hashtmp2.Add(channelinfo, aiccopy);
                }

                // The message goes out after each save attempt, before the pause and the
                // DownloadList check.
                SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DOWNLOAD_START, hashtmp2, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                // The 300 ms pause after each saved photo spaces out the progress messages sent to
                // the host.
                Thread.Sleep(300);
                // This is the same DownloadList check as in the skip path, done here after the
                // pause.
                ki = this.DownloadList.SearchIndexbyChannelGUID(channelinfo.CHGUID);
                if (ki == -1) {
                    this.SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY, channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
                    return;
                }

                if (tmpCurrentDownloadCount3 != 0 && this.DownloadList[ki].DownloadCurrentPhoto == 0) {
                    this.DownloadList[ki].DownloadCurrentPhoto = tmpCurrentDownloadCount3;
                }

            }
            // This message is sent with the channel after the last photo, the same one used on the
            // error exits above.
            SendMsgExToDFTM((UInt32)DFTM_CmdDefine.UC_DO_DELETE_FILE_FAIL_TARGET_BUSY, channelinfo, (UInt32)DF_AppID.AP_ID_DF_MODULE_SETTING, null, null, null);
            Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~");
        }
    }
}
