/*
 * Keeps a sliding window of loaded photo data in the shared photoinfocollection array, working on
 * a background thread around the position held in pic_count. The window is the index pair
 * start_index and end_index. The loop widens it, slides it forward or back, or collapses it onto
 * pic_count, and sets Bmp and AssistBmp of slots it leaves behind to empty arrays. Channels marked
 * Downloaded load slots through GetDownloadedImage; other channels fetch each slot through
 * PluginInuse.RetrievePhoto, rotate it with ProcessPhoto when it has an orientation, re-encode it
 * with bmp2jpg at 1600 by 960, and fill ExifDateTime. The thread ends when its name is marked
 * Cancel in GetWebImageStatus, when the channel changes, when the list empties or is fully loaded,
 * or after posting the parent window a request for the next channel or a show-mode change.
 */
using DigitalFrame.GeneralFunction;
using DigitalFrame.MessageDefine;
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using Timer = System.Timers.Timer;

namespace DigitalFrame
{
    /// <summary>
    /// DigitalFrame主視窗
    /// </summary>
    public partial class DFControlCenter : Form
    {
        /// <summary>
        /// Thread body. orgchguid carries the GUID of the channel the thread was started for. The
        /// current thread's Name must be set before this runs, because Clone is called on it and it
        /// is the key looked up in GetWebImageStatus. The method reads and writes the shared
        /// start_index, end_index, pic_count and now_pic_count between and during its load steps.
        /// </summary>
        private void GetWebImageThread(Object orgchguid)
        {
            // 複製本執行緒的名稱及傳入的變數
            string ThreadName = (string)Thread.CurrentThread.Name.Clone();
            // A non-string argument throws InvalidCastException here. The value is compared with
            // channel.CHGUID on every pass to notice that another channel has been selected.
            string chguid = (string)orgchguid;

            // Alternates loading between the two ends while the window grows. A forward load at
            // end_index sets it true so that the next pass loads backward at start_index, and a
            // backward load sets it false again. While start_index is 0 nothing lies behind the
            // window, so every grow step loads forward.
            bool flag_add = false;
            Timer tmr = new System.Timers.Timer();
            // Downloaded channels take this first loop, which ends in its own return. The
            // web-fetching loop further down is therefore reached only when channel is null or not
            // marked Downloaded.
            if (channel != null && channel.Downloaded == true)
            {
                // Each pass performs at most one load step at one end of the window, then loops
                // back to repeat the cancellation, channel and recalibration checks before the
                // next step. The loop test re-reads Length, so clearing the list elsewhere ends
                // the thread at the next pass.
                while (photoinfocollection.Length != 0)
                {
                    #region 判定是否是自行終止的執行緒

                    // Another thread signals cancellation by storing ThreadStatus.Cancel under
                    // this thread's name. The entry is removed and both window ends are set back
                    // to 0 before leaving, so whoever starts the next loader finds an empty
                    // window.
                    if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                    {
                        if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                        {
                            GetWebImageStatus.Remove(ThreadName);
                            end_index = start_index = 0;
                            return;
                        }
                    }

                    #endregion

                    #region 判定是否換過頻道

                    // In this downloaded branch a changed or null channel does not by itself end
                    // the thread. It leaves only if its name is also marked Cancel; otherwise the
                    // pass goes on with whatever channel now holds.
                    if (channel == null || channel.CHGUID != chguid)
                    {
                        if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                        {
                            if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                            {
                                GetWebImageStatus.Remove(ThreadName);
                                end_index = start_index = 0;
                                return;
                            }
                        }
                    }

                    #endregion

                    #region 重新校正

                    // Clamps the shared indices. -1 is the lowest pic_count kept and marks the
                    // starting state, and negative window ends are raised to 0 so that the index
                    // arithmetic below never starts from a negative slot.
                    if (pic_count < -1)
                    {
                        now_pic_count = pic_count = -1;
                    }
                    if (start_index < 0)
                    {
                        start_index = 0;
                    }
                    if (end_index < 0)
                    {
                        end_index = 0;
                    }

                    // if差異大於快取量
                    if (end_index - pic_count > buffer_size || pic_count - end_index > buffer_size)
                    {
                        // 如果是剛開始執行狀態（pic_count = -1）則不處理（讓使用者盡快看見快取內的第一張照片）
                        if (pic_count != -1)
                        {
                            // Collapses the window to zero width at pic_count when pic_count has
                            // moved more than buffer_size away from end_index in either direction.
                            // With buffer_size 10, end_index 12 and pic_count 40, 40 - 12 = 28 >
                            // 10, so start and end both become 40 and filling restarts there
                            // instead of sliding slot by slot toward 40.
                            start_index = end_index = pic_count;
                        }
                    }

                    // 已讀取的照片差異大於快取量
                    if (start_index > pic_count || end_index < pic_count)
                    {
                        // 如果GetPhotoList沒結束則需等待
                        if (GetPhotoList != null && GetPhotoList.IsAlive && pic_count != -1)
                        {
                            // pic_count lies outside the window while the GetPhotoList thread is
                            // still alive: the window collapses onto pic_count, the thread waits
                            // one second and restarts the pass without loading anything. pic_count
                            // -1 is excluded, because -1 is below every start_index and would
                            // always match.
                            start_index = end_index = pic_count;
                            Thread.Sleep(1000);
                            continue;
                        }
                    }

                    // 已讀取的照片差異大於快取量及總照片數
                    if (start_index > pic_count || end_index < pic_count)
                    {
                        // 如果GetPhotoList已結束則貼至尾圖片（已是最後一張了）
                        if (GetPhotoList != null && GetPhotoList.IsAlive == false && end_index > photoinfocollection.Length && pic_count != -1)
                        {
                            // Reached with GetPhotoList finished, pic_count outside the window and
                            // end_index past the last slot. The parent window is posted
                            // MSG_CHANGE_NEXT_CHANNEL and this thread returns without touching the
                            // indices.
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, CCMessageDefine.MSG_CHANGE_NEXT_CHANNEL, 0, 0);
                            return;
                        }
                    }

                    // 已讀取的照片差異大於快取量，但已超過檔案數
                    if (photoinfocollection.Length <= buffer_size && end_index == photoinfocollection.Length)
                    {
                        // When the whole list fits in the buffer and end_index has reached Length,
                        // every slot has been visited and the thread ends. With 6 photos and
                        // buffer_size 10, the thread stops on the pass after end_index becomes 6.
                        return;
                    }

                    #endregion

                    #region 執行讀取

                    // end_index beyond Length while GetPhotoList is still alive: the pass loads
                    // nothing and waits a second before the checks run again.
                    if (end_index > photoinfocollection.Length && GetPhotoList != null && GetPhotoList.IsAlive == true)
                    {
                        // 如果結束執行序大於總檔案數且GetPhotoList被觸發開啟，則等待
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        // 如果頭尾圖差異小於快取量
                        if (end_index - start_index < buffer_size && end_index < photoinfocollection.Length)
                        {
                            // 如果開始內容圖是0（第一張）則往後讀
                            if (start_index == 0)
                            {
                                // Growing phase, entered while the window is narrower than
                                // buffer_size and end_index is still inside the list. Starting
                                // from [0,0) the loads run forward only: slot 0, then 1, 2 and so
                                // on until the width reaches buffer_size or the list end.
                                try
                                {
                                    // GetDownloadedImage loads the slot for the current channel.
                                    // An exception is logged and end_index still advances
                                    // afterwards, so a failing slot is passed over instead of
                                    // being retried.
                                    GetDownloadedImage(end_index, channel);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                                }

                                end_index++;
                                // Kept false here, so if a later collapse moves start_index above
                                // 0 the alternation begins with a forward step.
                                flag_add = false;
                            }
                            else if (!flag_add)
                            {
                                // Forward half of the alternation, used when start_index is above
                                // 0 and the previous step was backward: load at end_index, advance
                                // it and flip flag_add.
                                try
                                {
                                    GetDownloadedImage(end_index, channel);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                                }

                                end_index++;
                                flag_add = true;
                            }
                            else if (start_index > 0)
                            {
                                // Backward half: load at start_index, then step it down, never
                                // below 0. Traced with buffer_size 4 after a collapse at 30: load
                                // 30 (end 31), load 30 (start 29), load 31 (end 32), load 29
                                // (start 28); the width is then 4 and the indices are [28,32).
                                try
                                {
                                    GetDownloadedImage(start_index, channel);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                                }

                                if (start_index > 0)
                                {
                                    start_index--;
                                }

                                flag_add = false;
                            }
                        }
                        else if (photoinfocollection.Length > buffer_size)
                        {
                            // 讀取結束內容圖就是最後一張圖（已經讀完所有檔案）
                            if (end_index == photoinfocollection.Length && end_index - start_index < buffer_size)
                            {
                                // Full-window phase, used once growing is impossible and the list
                                // is longer than the buffer. If the window already touches the
                                // list end but is still narrower than buffer_size, it keeps
                                // extending backward from start_index.
                                try
                                {
                                    GetDownloadedImage(start_index, channel);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                                }

                                if (start_index > 0)
                                {
                                    start_index--;
                                }
                            }
                            // 如果star已經超過一半且end比照片總數小
                            else if ((start_index + (buffer_size / 2)) < pic_count && end_index < photoinfocollection.Length)
                            {
                                // Slides forward when pic_count is past the middle of the window,
                                // that is start_index + buffer_size/2 < pic_count. With
                                // buffer_size 10, start 20, end 30 and pic_count 26: 25 < 26, so
                                // slot 20 is emptied, start becomes 21, slot 30 is loaded and end
                                // becomes 31, keeping the width at 10. Slot 0 is not emptied by
                                // this step.
                                if (start_index > 0)
                                {
                                    // Empty arrays mark the slot as unloaded; the web load steps
                                    // treat both null and zero length as having no image.
                                    photoinfocollection[start_index].Bmp = new byte[0];
                                    photoinfocollection[start_index].AssistBmp = new byte[0];
                                }
                                start_index++;
                                try
                                {
                                    GetDownloadedImage(end_index, channel);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                                }

                                end_index++;
                            }
                            // 否則如果前面有照片資料且end大於0
                            else if ((start_index + (buffer_size / 2)) > pic_count && start_index != 0 && end_index > 0)
                            {
                                // 如果緩衝區裡有兩張以上的照片則
                                if (end_index > 1)
                                {
                                    // Slides backward when pic_count is before the middle. With
                                    // start 20, end 30 and pic_count 22: 25 > 22, so slot 29
                                    // (end_index - 1) is emptied, end becomes 29, slot 20 is
                                    // loaded and start becomes 19. The end_index > 1 guard keeps
                                    // slot 0 from being emptied.
                                    photoinfocollection[end_index - 1].Bmp = new byte[0];
                                    photoinfocollection[end_index - 1].AssistBmp = new byte[0];
                                }
                                end_index--;

                                try
                                {
                                    GetDownloadedImage(start_index, channel);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                                }

                                if (start_index > 0)
                                {
                                    start_index--;
                                    if (start_index == 0)
                                    {
                                        // The backward step loads a slot before decrementing, so
                                        // when start_index lands on 0 slot 0 would still be
                                        // unloaded; it is loaded here after a 100 ms pause.
                                        Thread.Sleep(100);
                                        GetDownloadedImage(0, channel);
                                    }
                                }
                            }
                            else
                            {
                                // No slide is needed: for example start_index + buffer_size/2
                                // equals pic_count, the window is against the list end, or
                                // start_index is 0. The pass idles for half a second.
                                Thread.Sleep(500);
                            }
                        }
                        else
                        {
                            // Lists no longer than buffer_size reach here only when growing is
                            // impossible, so the pass just idles for half a second.
                            Thread.Sleep(500);
                        }

                        #region 確認資料夾的狀態

                        // After each load step the root of the download path is checked. If that
                        // root no longer exists, the control window is sent
                        // MSG_MY_GALLERY_DISK_NOT_EXIST, the shared photo list is cleared and the
                        // thread ends. The one-second wait above skips this check.
                        DirectoryInfo di = new DirectoryInfo(general.DownloadPath);

                        // 如果根目錄已不存在（代表資料夾已被移除）則停止DAP傳送並清除快取
                        if (!di.Root.Exists)
                            {
                                SendMsgExToDFTM(ErrorMsg.MSG_MY_GALLERY_DISK_NOT_EXIST, null, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                photoinfocollection.Clear();
                                return;
                            }

                        #endregion
                    }

                    #endregion 執行讀取

                }
                // Downloaded channels never fall through to the web loop.
                return;
            }
            // Set by the tail check below. It is declared outside the loop, so once true it stays
            // true for the rest of this thread and is acted on whenever the show mode counts as
            // playing.
            bool flag_jump = false;
            // Web loop. It applies the same window rules as the downloaded loop, but each load
            // fetches through the plugin, so Cancel is checked again after every plugin call.
            while (photoinfocollection.Length != 0)
            {
                #region 判定是否是自行終止的執行緒

                if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                {
                    if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                    {
                        GetWebImageStatus.Remove(ThreadName);
                        end_index = start_index = 0;
                        return;
                    }
                }

                #endregion

                #region 判定是否換過頻道

                // Unlike the downloaded branch, a null or changed channel ends this thread in
                // every case. The status entry is removed and the indices reset only if it was
                // also marked Cancel.
                if (channel == null || channel.CHGUID != chguid)
                {
                    if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                    {
                        if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                        {
                            GetWebImageStatus.Remove(ThreadName);
                            end_index = start_index = 0;
                        }
                    }
                    return;
                }

                #endregion 判定是否換過頻道

                #region 是否需要跳到最後一頁

                // Tail check, run only when the window is wider than half the buffer (end_index -
                // buffer_size/2 > start_index). It counts slots among the five below end_index
                // that have an Id but no image. With buffer_size 10, start 0 and end 8, slots 7
                // down to 3 are scanned, and num reaches 5 only at i = 3, when all five are
                // unloaded.
                int num = 0;
                int per = 5;
                if ((end_index - (buffer_size / 2)) > start_index)
                {
                    num = 0;
                    for (int i = end_index - 1; i >= (end_index - per); i--)
                    {
                        if (photoinfocollection[i].Id != string.Empty && (photoinfocollection[i].Bmp == null || photoinfocollection[i].Bmp.Length == 0))
                        {
                            num++;
                        }
                        if (num == per && pic_count >= 0)
                        {
                            // Five unloaded slots in a row: if the slot at pic_count has an empty
                            // Id, the window collapses onto pic_count. Otherwise flag_jump is set,
                            // unless pic_count already equals end_index.
                            if (photoinfocollection[pic_count].Id == string.Empty)
                            {
                                start_index = end_index = pic_count;
                            }
                            else
                            {
                                if (pic_count != end_index)
                                {
                                    flag_jump = true;
                                }
                            }
                        }
                    }
                }

                #endregion 是否需要跳到最後一頁

                #region 跳轉到最後一頁時

                // The jump is acted on only while ShowInfoStatus reports the current ShowMode as
                // playing. The parent window gets SendShowMode with SHOW_CONNECTION_TIMEOUT,
                // pic_count and now_pic_count move to Length (one past the last slot),
                // DeleteThread is called and this thread returns.
                if (flag_jump && ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                {
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendShowMode, ShowInfoStatus.SHOW_CONNECTION_TIMEOUT, 0);
                    pic_count = now_pic_count = photoinfocollection.Length;
                    DeleteThread();
                    return;
                }

                #endregion

                #region 重新校正

                // Same clamps, collapses and exits as in the downloaded loop, applied after the
                // tail check has had its chance to end the thread or collapse the window.
                if (pic_count < -1)
                {
                    now_pic_count = pic_count = -1;
                }
                if (start_index < 0)
                {
                    start_index = 0;
                }
                if (end_index < 0)
                {
                    end_index = 0;
                }

                // if差異大於快取量
                if (end_index - pic_count > buffer_size || pic_count - end_index > buffer_size)
                {
                    // 如果是剛開始執行狀態（pic_count = -1）則不處理（讓使用者盡快看見快取內的第一張照片）
                    if (pic_count != -1)
                    {
                        start_index = end_index = pic_count;
                    }
                }

                // 已讀取的照片差異大於快取量
                if (start_index > pic_count || end_index < pic_count)
                {
                    // 如果GetPhotoList沒結束則需等待
                    if (GetPhotoList != null && GetPhotoList.IsAlive && pic_count != -1)
                    {
                        // continue skips the load step and goes back to the loop test, so the
                        // cancellation, channel and tail checks all run again after the wait.
                        start_index = end_index = pic_count;
                        Thread.Sleep(1000);
                        continue;
                    }
                }

                // 已讀取的照片差異大於快取量及總照片數
                if (start_index > pic_count || end_index < pic_count)
                {
                    // 如果GetPhotoList已結束則貼至尾圖片（已是最後一張了）
                    if (GetPhotoList != null && GetPhotoList.IsAlive == false && end_index > photoinfocollection.Length && pic_count != -1)
                    {
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, CCMessageDefine.MSG_CHANGE_NEXT_CHANNEL, 0, 0);
                        return;
                    }
                }

                // 已讀取的照片差異大於快取量，但已超過檔案數
                if (photoinfocollection.Length <= buffer_size && end_index == photoinfocollection.Length)
                {
                    // All slots of a short list have been visited, so the web loader ends.
                    return;
                }

                #endregion

                #region 執行讀取

                // Waits a second without loading while end_index is past the list end and
                // GetPhotoList is still alive.
                if (end_index > photoinfocollection.Length && GetPhotoList != null && GetPhotoList.IsAlive == true)
                {
                    // 如果結束執行序大於總檔案數且GetPhotoList被觸發開啟，則等待
                    Thread.Sleep(1000);
                }
                else
                {
                    // 如果頭尾圖差異小於快取量
                    if (end_index - start_index < buffer_size && end_index < photoinfocollection.Length)
                    {
                        // 如果開始內容圖是0（第一張）則往後讀
                        if (start_index == 0)
                        {
                            // Each load branch below repeats one fetch sequence: fetch from the
                            // plugin if the slot has no image, check Cancel, accept the result
                            // only if its Id matches the slot, rotate when needed, re-encode with
                            // bmp2jpg, then set ExifDateTime.
                            try
                            {
                                // A slot that already has image bytes is cloned instead of fetched
                                // again, so running a step on a loaded slot only re-encodes it and
                                // resets its date.
                                PhotoInfo photoinfo = new PhotoInfo();
                                if (photoinfocollection[end_index].Bmp == null || photoinfocollection[end_index].Bmp.Length == 0)
                                {
                                    // The plugin call can take time, which is why cancellation is
                                    // checked again right after it returns.
                                    photoinfo = PluginInuse.RetrievePhoto(channel.Clone(), photoinfocollection[end_index].Clone());
                                }
                                else
                                {
                                    photoinfo = photoinfocollection[end_index].Clone();
                                }

                                #region 判定是否是自行終止的執行緒

                                // A Cancel found after a fetch leaves without resetting
                                // start_index and end_index, unlike the checks at the top of the
                                // loop.
                                if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                {
                                    if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                    {
                                        GetWebImageStatus.Remove(ThreadName);
                                        return;
                                    }
                                }

                                #endregion 判定是否是自行終止的執行緒

                                // 如果回傳的Id與現狀是同一張
                                if (photoinfo.Id == photoinfocollection[end_index].Id && photoinfocollection[end_index].Id != string.Empty)
                                {
                                    // The result is stored only when its Id equals the slot's
                                    // non-empty Id. Any other result is dropped, and the same slot
                                    // is tried again after 500 ms with end_index unchanged.
                                    photoinfocollection[end_index] = photoinfo.Clone();
                                }
                                else
                                {
                                    Thread.Sleep(500);
                                    continue;
                                }

                                if (photoinfocollection[end_index].Bmp == null || photoinfocollection[end_index].Bmp.Length == 0)
                                {
                                    // Still no image after fetching: the slot is passed over by
                                    // advancing end_index, and the rest of the step, including the
                                    // end_index increment after the catch, is skipped.
                                    end_index++;
                                    continue;
                                }

                                int orientationint = 0;
                                // Orientation is held as a string. A value that parses to a
                                // non-zero integer sends the photo through ProcessPhoto with that
                                // value and the sizes 1600 and 960; a value that does not parse
                                // leaves orientationint at 0 and skips rotation, so the later
                                // int.Parse sees only parsable values.
                                int.TryParse(photoinfocollection[end_index].Orientation, out orientationint);
                                if (orientationint != 0)
                                {
                                    byte[] res = PluginInuse.ProcessPhoto(channel.Clone(), int.Parse(photoinfocollection[end_index].Orientation),
                                        1600, 960, photoinfocollection[end_index].Clone());

                                    #region 判定是否是自行終止的執行緒

                                    if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                    {
                                        if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                        {
                                            GetWebImageStatus.Remove(ThreadName);
                                            return;
                                        }
                                    }

                                    #endregion 判定是否是自行終止的執行緒

                                    // A copy of the processed bytes becomes the slot's Bmp; the
                                    // local array is then shrunk to zero length.
                                    photoinfocollection[end_index].Bmp = (byte[])res.Clone();
                                    Array.Resize(ref res, 0);
                                }

                                // Every fetched slot, rotated or not, is re-encoded through
                                // bmp2jpg with a 1600 by 960 size before its date is filled in.
                                photoinfocollection[end_index].Bmp = bmp2jpg(photoinfocollection[end_index].Bmp,
                                    new System.Windows.Size(1600, 960), false, false, false);

                                // ExifDateTime takes the DateTime supplied with the photo when
                                // there is one, and otherwise is read by GetEXIFDateTime from the
                                // bytes just re-encoded.
                                if (photoinfocollection[end_index].DateTime == null || photoinfocollection[end_index].DateTime == string.Empty)
                                {
                                    photoinfocollection[end_index].ExifDateTime = GetEXIFDateTime(photoinfocollection[end_index].Bmp);
                                }
                                else
                                {
                                    photoinfocollection[end_index].ExifDateTime = photoinfocollection[end_index].DateTime;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures are logged. In this forward-from-0 branch a Cancel
                                // found here also ends the thread; otherwise end_index still
                                // advances below, so the failed slot is passed over.
                                Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);

                                #region 判定是否是自行終止的執行緒

                                if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                {
                                    if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                    {
                                        GetWebImageStatus.Remove(ThreadName);
                                        return;
                                    }
                                }

                                #endregion 判定是否是自行終止的執行緒
                            }

                            // The guard keeps end_index from passing Length after a normal or
                            // failed step in this branch.
                            if (end_index < photoinfocollection.Length)
                            {
                                end_index++;
                            }
                            flag_add = false;
                        }
                        else if (!flag_add)
                        {
                            // Forward half of the web alternation when start_index is above 0. The
                            // fetch sequence matches the one above, but an exception here is only
                            // logged, with no Cancel check, and end_index advances without the
                            // Length guard.
                            try
                            {
                                PhotoInfo photoinfo = new PhotoInfo();
                                if (photoinfocollection[end_index].Bmp == null || photoinfocollection[end_index].Bmp.Length == 0)
                                {
                                    photoinfo = PluginInuse.RetrievePhoto(channel.Clone(), photoinfocollection[end_index].Clone());
                                }
                                else
                                {
                                    photoinfo = photoinfocollection[end_index].Clone();
                                }

                                #region 判定是否是自行終止的執行緒

                                if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                {
                                    if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                    {
                                        GetWebImageStatus.Remove(ThreadName);
                                        return;
                                    }
                                }

                                #endregion 判定是否是自行終止的執行緒

                                // 如果回傳的Id與現狀是同一張
                                if (photoinfo.Id == photoinfocollection[end_index].Id && photoinfocollection[end_index].Id != string.Empty)
                                {
                                    photoinfocollection[end_index] = photoinfo.Clone();
                                }
                                else
                                {
                                    Thread.Sleep(500);
                                    continue;
                                }

                                if (photoinfocollection[end_index].Bmp == null || photoinfocollection[end_index].Bmp.Length == 0)
                                {
                                    end_index++;
                                    continue;
                                }

                                int orientationint = 0;
                                int.TryParse(photoinfocollection[end_index].Orientation, out orientationint);
                                if (orientationint != 0)
                                {
                                    byte[] res = PluginInuse.ProcessPhoto(channel.Clone(), int.Parse(photoinfocollection[end_index].Orientation),
                                        1600, 960, photoinfocollection[end_index].Clone());

                                    #region 判定是否是自行終止的執行緒

                                    if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                    {
                                        if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                        {
                                            GetWebImageStatus.Remove(ThreadName);
                                            return;
                                        }
                                    }

                                    #endregion 判定是否是自行終止的執行緒

                                    photoinfocollection[end_index].Bmp = (byte[])res.Clone();
                                    Array.Resize(ref res, 0);
                                }

                                photoinfocollection[end_index].Bmp = bmp2jpg(photoinfocollection[end_index].Bmp,
                                    new System.Windows.Size(1600, 960), false, false, false);

                                if (photoinfocollection[end_index].DateTime == null || photoinfocollection[end_index].DateTime == string.Empty)
                                {
                                    photoinfocollection[end_index].ExifDateTime = GetEXIFDateTime(photoinfocollection[end_index].Bmp);
                                }
                                else
                                {
                                    photoinfocollection[end_index].ExifDateTime = photoinfocollection[end_index].DateTime;
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                            }

                            end_index++;
                            // The next growing pass loads backward at start_index.
                            flag_add = true;
                        }
                        else if (start_index > 0)
                        {
                            // Backward half of the web alternation. An Id mismatch here is not
                            // retried: the slot keeps what it had, and if that has no image
                            // start_index steps back and the pass restarts.
                            try
                            {
                                PhotoInfo photoinfo = new PhotoInfo();
                                if (photoinfocollection[start_index].Bmp == null || photoinfocollection[start_index].Bmp.Length == 0)
                                {
                                    photoinfo = PluginInuse.RetrievePhoto(channel.Clone(), photoinfocollection[start_index].Clone());
                                }
                                else
                                {
                                    photoinfo = photoinfocollection[start_index].Clone();
                                }

                                #region 判定是否是自行終止的執行緒

                                if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                {
                                    if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                    {
                                        GetWebImageStatus.Remove(ThreadName);
                                        return;
                                    }
                                }

                                #endregion 判定是否是自行終止的執行緒

                                // 如果回傳的Id與現狀是同一張
                                if (photoinfo.Id == photoinfocollection[start_index].Id && photoinfocollection[start_index].Id != string.Empty)
                                {
                                    photoinfocollection[start_index] = photoinfo.Clone();
                                }

                                if (photoinfocollection[start_index].Bmp == null || photoinfocollection[start_index].Bmp.Length == 0)
                                {
                                    // start_index is above 0 in this branch, so this step back
                                    // cannot make it negative.
                                    start_index--;
                                    continue;
                                }

                                int orientationint = 0;
                                int.TryParse(photoinfocollection[start_index].Orientation, out orientationint);
                                if (orientationint != 0)
                                {
                                    byte[] res = PluginInuse.ProcessPhoto(channel.Clone(), int.Parse(photoinfocollection[start_index].Orientation),
                                         1600, 960, photoinfocollection[start_index].Clone());

                                    #region 判定是否是自行終止的執行緒

                                    if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                    {
                                        if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                        {
                                            GetWebImageStatus.Remove(ThreadName);
                                            return;
                                        }
                                    }

                                    #endregion 判定是否是自行終止的執行緒

                                    photoinfocollection[start_index].Bmp = (byte[])res.Clone();
                                    Array.Resize(ref res, 0);
                                }

                                photoinfocollection[start_index].Bmp = bmp2jpg(photoinfocollection[start_index].Bmp,
                                    new System.Windows.Size(1600, 960), false, false, false);

                                if (photoinfocollection[start_index].DateTime == null || photoinfocollection[start_index].DateTime == string.Empty)
                                {
                                    photoinfocollection[start_index].ExifDateTime = GetEXIFDateTime(photoinfocollection[start_index].Bmp);
                                }
                                else
                                {
                                    photoinfocollection[start_index].ExifDateTime = photoinfocollection[start_index].DateTime;
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                            }

                            if (start_index > 0)
                            {
                                start_index--;
                            }
                            // The next growing pass loads forward at end_index.
                            flag_add = false;
                        }
                    }
                    else if (photoinfocollection.Length > buffer_size)
                    {
                        // 讀取結束內容圖就是最後一張圖（已經讀完所有檔案）
                        if (end_index == photoinfocollection.Length && end_index - start_index < buffer_size)
                        {
                            // Backward fill while the window touches the list end but is narrower
                            // than buffer_size, using the same fetch sequence at start_index.
                            try
                            {
                                PhotoInfo photoinfo = new PhotoInfo();
                                if (photoinfocollection[start_index].Bmp == null || photoinfocollection[start_index].Bmp.Length == 0)
                                {
                                    photoinfo = PluginInuse.RetrievePhoto(channel.Clone(), photoinfocollection[start_index].Clone());
                                }
                                else
                                {
                                    photoinfo = photoinfocollection[start_index].Clone();
                                }

                                #region 判定是否是自行終止的執行緒

                                if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                {
                                    if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                    {
                                        GetWebImageStatus.Remove(ThreadName);
                                        return;
                                    }
                                }

                                #endregion 判定是否是自行終止的執行緒

                                // 如果回傳的Id與現狀是同一張
                                if (photoinfo.Id == photoinfocollection[start_index].Id && photoinfocollection[start_index].Id != string.Empty)
                                {
                                    photoinfocollection[start_index] = photoinfo.Clone();
                                }

                                // No image even after retrieval. start_index is stepped back and
                                // the loop restarts, so this slot is passed over.
                                if (photoinfocollection[start_index].Bmp == null || photoinfocollection[start_index].Bmp.Length == 0)
                                {
                                    if (start_index > 0)
                                    {
                                        start_index--;
                                    }
                                    continue;
                                }

                                int orientationint = 0;
                                int.TryParse(photoinfocollection[start_index].Orientation, out orientationint);
                                if (orientationint != 0)
                                {
                                    byte[] res = PluginInuse.ProcessPhoto(channel.Clone(), int.Parse(photoinfocollection[start_index].Orientation),
                                         1600, 960, photoinfocollection[start_index].Clone());

                                    #region 判定是否是自行終止的執行緒

                                    if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                    {
                                        if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                        {
                                            GetWebImageStatus.Remove(ThreadName);
                                            return;
                                        }
                                    }

                                    #endregion 判定是否是自行終止的執行緒

                                    photoinfocollection[start_index].Bmp = (byte[])res.Clone();
                                    Array.Resize(ref res, 0);
                                }

                                photoinfocollection[start_index].Bmp = bmp2jpg(photoinfocollection[start_index].Bmp,
                                    new System.Windows.Size(1600, 960), false, false, false);

                                if (photoinfocollection[start_index].DateTime == null || photoinfocollection[start_index].DateTime == string.Empty)
                                {
                                    photoinfocollection[start_index].ExifDateTime = GetEXIFDateTime(photoinfocollection[start_index].Bmp);
                                }
                                else
                                {
                                    photoinfocollection[start_index].ExifDateTime = photoinfocollection[start_index].DateTime;
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                            }

                            if (start_index > 0)
                            {
                                start_index--;
                            }
                        }
                        // 如果star已經超過一半且end比照片總數小
                        else if ((start_index + (buffer_size / 2)) < pic_count && end_index < photoinfocollection.Length)
                        {
                            // Forward slide for web photos, with the same rule and example numbers
                            // as in the downloaded loop. The leaving slot at start_index is
                            // emptied and start_index moves up before end_index is fetched.
                            if (start_index > 0)
                            {
                                photoinfocollection[start_index].Bmp = new byte[0];
                                photoinfocollection[start_index].AssistBmp = new byte[0];
                            }
                            start_index++;
                            try
                            {
                                PhotoInfo photoinfo = new PhotoInfo();
                                if (photoinfocollection[end_index].Bmp == null || photoinfocollection[end_index].Bmp.Length == 0)
                                {
                                    photoinfo = PluginInuse.RetrievePhoto(channel.Clone(), photoinfocollection[end_index].Clone());
                                }
                                else
                                {
                                    photoinfo = photoinfocollection[end_index].Clone();
                                }

                                #region 判定是否是自行終止的執行緒

                                if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                {
                                    if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                    {
                                        GetWebImageStatus.Remove(ThreadName);
                                        return;
                                    }
                                }

                                #endregion 判定是否是自行終止的執行緒

                                // 如果回傳的Id與現狀是同一張
                                if (photoinfo.Id == photoinfocollection[end_index].Id && photoinfocollection[end_index].Id != string.Empty)
                                {
                                    photoinfocollection[end_index] = photoinfo.Clone();
                                }
                                else
                                {
                                    Thread.Sleep(500);
                                    // start_index has already moved up, but end_index has not, so
                                    // after an Id mismatch the window is one narrower and the next
                                    // pass falls into the growing phase.
                                    continue;
                                }

                                if (photoinfocollection[end_index].Bmp == null || photoinfocollection[end_index].Bmp.Length == 0)
                                {
                                    // Passing over an empty slot also advances end_index, so
                                    // together with the earlier start_index step the width stays
                                    // unchanged.
                                    end_index++;
                                    continue;
                                }

                                int orientationint = 0;
                                int.TryParse(photoinfocollection[end_index].Orientation, out orientationint);
                                if (orientationint != 0)
                                {
                                    byte[] res = PluginInuse.ProcessPhoto(channel.Clone(), int.Parse(photoinfocollection[end_index].Orientation),
                                         1600, 960, photoinfocollection[end_index].Clone());

                                    #region 判定是否是自行終止的執行緒

                                    if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                    {
                                        if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                        {
                                            GetWebImageStatus.Remove(ThreadName);
                                            return;
                                        }
                                    }

                                    #endregion 判定是否是自行終止的執行緒

                                    photoinfocollection[end_index].Bmp = (byte[])res.Clone();
                                    Array.Resize(ref res, 0);
                                }

                                photoinfocollection[end_index].Bmp = bmp2jpg(photoinfocollection[end_index].Bmp,
                                    new System.Windows.Size(1600, 960), false, false, false);

                                if (photoinfocollection[end_index].DateTime == null || photoinfocollection[end_index].DateTime == string.Empty)
                                {
                                    photoinfocollection[end_index].ExifDateTime = GetEXIFDateTime(photoinfocollection[end_index].Bmp);
                                }
                                else
                                {
                                    photoinfocollection[end_index].ExifDateTime = photoinfocollection[end_index].DateTime;
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                            }

                            // end_index advances even after a logged failure, so the width stays
                            // equal to buffer_size. With start 20 and end 30, the indices become
                            // [21,31).
                            end_index++;
                        }
                        // 否則如果前面有照片資料且end大於0
                        else if ((start_index + (buffer_size / 2)) > pic_count && start_index != 0 && end_index > 0)
                        {
                            // 如果緩衝區裡有兩張以上的照片則
                            if (end_index > 1)
                            {
                                // Backward slide for web photos. The slot at end_index - 1 is
                                // emptied and end_index steps down before start_index is fetched;
                                // slot 0 is kept when end_index is 1.
                                photoinfocollection[end_index - 1].Bmp = new byte[0];
                                photoinfocollection[end_index - 1].AssistBmp = new byte[0];
                            }
                            end_index--;

                            try
                            {
                                PhotoInfo photoinfo = new PhotoInfo();
                                if (photoinfocollection[start_index].Bmp == null || photoinfocollection[start_index].Bmp.Length == 0)
                                {
                                    photoinfo = PluginInuse.RetrievePhoto(channel.Clone(), photoinfocollection[start_index].Clone());
                                }
                                else
                                {
                                    photoinfo = photoinfocollection[start_index].Clone();
                                }

                                #region 判定是否是自行終止的執行緒

                                if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                {
                                    if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                    {
                                        GetWebImageStatus.Remove(ThreadName);
                                        return;
                                    }
                                }

                                #endregion 判定是否是自行終止的執行緒

                                // 如果回傳的Id與現狀是同一張
                                if (photoinfo.Id == photoinfocollection[start_index].Id && photoinfocollection[start_index].Id != string.Empty)
                                {
                                    photoinfocollection[start_index] = photoinfo.Clone();
                                }

                                if (photoinfocollection[start_index].Bmp == null || photoinfocollection[start_index].Bmp.Length == 0)
                                {
                                    if (start_index > 0)
                                    {
                                        start_index--;
                                    }
                                    // end_index has already stepped down, so stepping start_index
                                    // down as well keeps the width unchanged while the empty slot
                                    // is passed over.
                                    continue;
                                }

                                int orientationint = 0;
                                int.TryParse(photoinfocollection[start_index].Orientation, out orientationint);
                                if (orientationint != 0)
                                {
                                    byte[] res = PluginInuse.ProcessPhoto(channel.Clone(), int.Parse(photoinfocollection[start_index].Orientation),
                                         1600, 960, photoinfocollection[start_index].Clone());

                                    #region 判定是否是自行終止的執行緒

                                    if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                    {
                                        if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                        {
                                            GetWebImageStatus.Remove(ThreadName);
                                            return;
                                        }
                                    }

                                    #endregion 判定是否是自行終止的執行緒

                                    photoinfocollection[start_index].Bmp = (byte[])res.Clone();
                                    Array.Resize(ref res, 0);
                                }

                                photoinfocollection[start_index].Bmp = bmp2jpg(photoinfocollection[start_index].Bmp,
                                    new System.Windows.Size(1600, 960), false, false, false);

                                if (photoinfocollection[start_index].DateTime == null || photoinfocollection[start_index].DateTime == string.Empty)
                                {
                                    photoinfocollection[start_index].ExifDateTime = GetEXIFDateTime(photoinfocollection[start_index].Bmp);
                                }
                                else
                                {
                                    photoinfocollection[start_index].ExifDateTime = photoinfocollection[start_index].DateTime;
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                            }

                            if (start_index > 0)
                            {
                                start_index--;
                                if (start_index == 0)
                                {
                                    // When the backward step lands start_index on 0, slot 0 gets
                                    // its own fetch after 100 ms, because the step fetches before
                                    // it decrements. It uses the same sequence as the other
                                    // branches.
                                    Thread.Sleep(100);

                                    try
                                    {
                                        PhotoInfo photoinfo = new PhotoInfo();
                                        if (photoinfocollection[start_index].Bmp == null || photoinfocollection[start_index].Bmp.Length == 0)
                                        {
                                            photoinfo = PluginInuse.RetrievePhoto(channel.Clone(), photoinfocollection[start_index].Clone());
                                        }
                                        else
                                        {
                                            photoinfo = photoinfocollection[start_index].Clone();
                                        }

                                        #region 判定是否是自行終止的執行緒

                                        if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                        {
                                            if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                            {
                                                GetWebImageStatus.Remove(ThreadName);
                                                return;
                                            }
                                        }

                                        #endregion 判定是否是自行終止的執行緒

                                        // 如果回傳的Id與現狀是同一張
                                        if (photoinfo.Id == photoinfocollection[start_index].Id && photoinfocollection[start_index].Id != string.Empty)
                                        {
                                            photoinfocollection[start_index] = photoinfo.Clone();
                                        }

                                        if (photoinfocollection[start_index].Bmp == null || photoinfocollection[start_index].Bmp.Length == 0)
                                        {
                                            // Slot 0 still has no image, so the pass restarts.
                                            // start_index is already 0, and the next pass follows
                                            // the window rules from there.
                                            continue;
                                        }

                                        int orientationint = 0;
                                        int.TryParse(photoinfocollection[start_index].Orientation, out orientationint);
                                        if (orientationint != 0)
                                        {
                                            byte[] res = PluginInuse.ProcessPhoto(channel.Clone(), int.Parse(photoinfocollection[start_index].Orientation),
                                                1600, 960, photoinfocollection[start_index].Clone());

                                            #region 判定是否是自行終止的執行緒

                                            if (GetWebImageStatus.Count > 0 && GetWebImageStatus.ContainsKey(ThreadName) == true)
                                            {
                                                if ((ThreadStatus)GetWebImageStatus[ThreadName] == ThreadStatus.Cancel)
                                                {
                                                    GetWebImageStatus.Remove(ThreadName);
                                                    return;
                                                }
                                            }

                                            #endregion 判定是否是自行終止的執行緒

                                            photoinfocollection[start_index].Bmp = (byte[])res.Clone();
                                            Array.Resize(ref res, 0);
                                        }

                                        photoinfocollection[start_index].Bmp = bmp2jpg(photoinfocollection[start_index].Bmp,
                                            new System.Windows.Size(1600, 960), false, false, false);

                                        if (photoinfocollection[start_index].DateTime == null || photoinfocollection[start_index].DateTime == string.Empty)
                                        {
                                            photoinfocollection[start_index].ExifDateTime = GetEXIFDateTime(photoinfocollection[start_index].Bmp);
                                        }
                                        else
                                        {
                                            photoinfocollection[start_index].ExifDateTime = photoinfocollection[start_index].DateTime;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine("PluginInuse.RetrievePhotoList problem :" + ex.Message);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No web slide is needed, for example when the window is centred on
                            // pic_count or pinned against a list end. The pass idles for 500 ms.
                            Thread.Sleep(500);
                        }
                    }
                    else
                    {
                        // Short web lists with nothing left to grow idle here until a check above
                        // ends the thread.
                        Thread.Sleep(500);
                    }
                }

                #endregion 執行讀取

                // Exits at once if the list was emptied during this pass, for example by the clear
                // in the downloaded loop's disk check; the while test would also stop the loop.
                if (photoinfocollection.Length == 0)
                {
                    break;
                }
            }
        }
    }
}
