/*
 * Drives the slideshow side of the photo frame window. One routine rotates a downloaded photo's
 * pixels to match its stored orientation and rewrites the file. The other methods move a picture
 * index through the loaded photo list and switch albums or channels at the ends. ChangeImage only
 * updates pic_count, the current album and ShowMode, then posts window messages to ParentHandle.
 * ShowImage renders photoinfocollection[pic_count] through the ImageModule singleton and records
 * it in now_pic_count. The indexes, the two info collections and the timers are shared state that
 * DeleteThread resets to -1, 0 and empty, and OnRetryTimedEvent keeps probing the network until a
 * host lookup succeeds.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Threading;
using DigitalFrame;
using DigitalFrame.GeneralFunction;
using DigitalFrame.ImageModule;
using DigitalFrame.MessageDefine;
using DigitalFrame.PluginInterface;
using DigitalFrame.SettingManager;
using DigitalFrame.StructureDefine;

namespace DigitalFrame
{
    /// <summary>
    ///     相簿顯示窗口
    /// </summary>
    public partial class DFControlCenter : System.Windows.Forms.Form
    {
        #region Construction
        /// <summary>
        /// The object parameter must hold a PhotoInfo or the cast throws, and nothing happens
        /// unless the channel is marked downloaded and the photo has bytes. The decoded image is
        /// rotated by the sum of the angle GetRotateAngle reports and the photo's Orientation
        /// string. The orientation tag is then stripped and the image saved to SavePath, with
        /// fallback saves that carry fewer metadata items when a save throws. Every failure is
        /// swallowed, so a caller cannot tell whether the file was written.
        /// </summary>
        private void RoateImageThread(object org_photoinfo)
        {
            if (channel.Downloaded)
            {
                PhotoInfo photoinfo = (PhotoInfo)org_photoinfo;


                if (!(photoinfo.Bmp == null || photoinfo.Bmp.Length == 0))
                {
                    try
                    {
                        // m_imagequality is a shared encoder parameter set. Quality 100 is used
                        // only for this save and is put back to 95 before the image is disposed at
                        // the end.
                        m_imagequality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
                    }
                    catch (Exception ex) { }


                    System.Drawing.Image image = Convert2Image(photoinfo.Bmp);
                    // Any RotateFlipType other than the three checked below, including
                    // RotateNoneFlipNone and any flip, counts as 0 degrees.
                    System.Drawing.RotateFlipType angle = DFGeneralFunction.GetRotateAngle(image);

                    int orientation = 0, angle2 = 0, prop = 0;
                    // An empty or non-numeric Orientation leaves orientation at 0, so only the
                    // detected angle applies.
                    int.TryParse(photoinfo.Orientation, out orientation);

                    if (angle == System.Drawing.RotateFlipType.Rotate180FlipNone)
                        angle2 = 180;
                    else if (angle == System.Drawing.RotateFlipType.Rotate270FlipNone)
                        angle2 = 270;
                    else if (angle == System.Drawing.RotateFlipType.Rotate90FlipNone)
                        angle2 = 90;
                    // Sums both angles modulo 360. A detected 270 plus an Orientation of "180"
                    // gives 450 % 360 = 90, so the pixels turn 90 degrees. A sum of 0, or any
                    // result other than 90, 180 or 270 (a negative Orientation, for example),
                    // leaves the pixels as they are.
                    prop = (angle2 + orientation) % 360;


                    // CreatePropertyItem is tried first. When it yields null, the image's own
                    // first metadata item is borrowed only as a carrier for the tag id.
                    PropertyItem pi = CreatePropertyItem();
                    try
                    {
                        if (pi == null && image.PropertyItems != null && image.PropertyItems.Length > 0)
                        {
                            pi = image.PropertyItems[0];
                        }
                    }
                    catch (Exception ex)
                    {
                    }



                    try
                    {
                        // 0x112 is the standard EXIF Orientation tag; removing it once the pixels
                        // are physically rotated keeps viewers from applying the rotation a second
                        // time. If pi is still null, this assignment throws and the outer catch
                        // skips the removal.
                        pi.Id = 0x112;
                        try
                        {
                            image.RemovePropertyItem(pi.Id);
                        }
                        catch (Exception ex) { }
                    }
                    catch (Exception ex) { }
                    try
                    {
                        // RotateFlip turns the bitmap's pixels in place, so the saved file carries
                        // the corrected orientation without needing the tag.
                        if (prop == 90)
                            image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                        else if (prop == 270)
                            image.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                        else if (prop == 180)
                            image.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                    }
                    catch (Exception ex) { }

                    try
                    {
                        if (!(image.PropertyItems == null || image.PropertyItems.Length == 0))
                        {
                            try
                            {
                                // Writes the first remaining metadata item back onto the image
                                // before the save; any error here is ignored.
                                image.SetPropertyItem(image.PropertyItems[0]);
                            }
                            catch (Exception ex) { }
                        }

                        try
                        {
                            // Saves with the shared codec and the quality 100 parameter. On
                            // failure the fallbacks below trim metadata and retry, each
                            // overwriting the same SavePath.
                            image.Save(photoinfo.SavePath, m_imagecodec, m_imagequality);

                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // With more than 40 metadata items, items from index 40 upward are
                                // removed from the end backward, so lower indexes stay valid while
                                // deleting. With 50 items, indexes 49 down to 40 go and 40 remain.
                                if (image.PropertyItems != null && image.PropertyItems.Length > 40)
                                {
                                    for (int i = image.PropertyItems.Length - 1; i >= 40; i--)
                                    {
                                        try
                                        {
                                            image.RemovePropertyItem(image.PropertyIdList[i]);
                                        }
                                        catch (Exception e1) { }
                                    }

                                    //再存一次

                                    image.SetPropertyItem(image.PropertyItems[0]);
                                    // This retry has no try of its own; if it throws, the outer
                                    // catch strips all metadata and saves once more.
                                    image.Save(photoinfo.SavePath, m_imagecodec, m_imagequality);
                                }
                                else
                                {
                                    if (image.PropertyItems != null)
                                    {
                                        // With 40 or fewer items, every item is removed, again
                                        // from the last index down, before the single retried
                                        // save.
                                        for (int i = image.PropertyItems.Length - 1; i >= 0; i--)
                                        {
                                            try
                                            {
                                                image.RemovePropertyItem(image.PropertyIdList[i]);
                                            }
                                            catch (Exception e1) { }
                                        }
                                    }


                                    try
                                    {
                                        image.Save(photoinfo.SavePath, m_imagecodec, m_imagequality);
                                    }
                                    catch (Exception e0) { }
                                }


                            }
                            catch (Exception ex22)
                            {
                                // Last resort: all metadata is removed and the save is attempted
                                // one final time, and a failure here is silently dropped.
                                if (image.PropertyItems != null)
                                {
                                    for (int i = image.PropertyItems.Length - 1; i >= 0; i--)
                                    {
                                        try
                                        {
                                            image.RemovePropertyItem(image.PropertyIdList[i]);
                                        }
                                        catch (Exception e1) { }
                                    }
                                }


                                try
                                {
                                    image.Save(photoinfo.SavePath, m_imagecodec, m_imagequality);
                                }
                                catch (Exception e0) { }
                            }

                        }




                    }
                    catch (Exception ex)
                    {
                    }



                    try
                    {
                        if (photoinfo.Bmp != null)
                        {
                            int size = photoinfo.Bmp.Length;
                        }
                    }
                    catch (Exception ex)
                    {
                    }




                    try
                    {
                        // Restores the shared quality parameter to 95 before releasing the GDI+
                        // image. Both steps run even when every save failed.
                        m_imagequality.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 95L);
                        image.Dispose();
                    }
                    catch (Exception ex)
                    {
                    }
                }





            }

        }




        /// <summary>
        /// Returns false only for result code 33024, which is passed over silently. Any other code
        /// is posted to the parent window as SendErrorCodeToDFTM, with the code in wParam, and true
        /// is returned.
        /// </summary>
        private bool CHECKERROR(int result)
        {
            bool waitvisible = false;
            switch (result)
            {
                case 33024:
                    break;
                default:
                    waitvisible = true;
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendErrorCodeToDFTM, result, 0);
                    break;
            }
            return waitvisible;
        }

        /// <summary>
        /// Renders photoinfocollection[pic_count] through the ImageModule singleton and then hands
        /// it to the hardware path. The photo bytes are converted to a JPEG fitted to 800x480,
        /// auto-rotated only when general.AutoRotate is the string "1", and wrapped as an image in
        /// SourceStream. It returns early when pic_count is out of range or the photo has no bytes,
        /// leaving now_pic_count unchanged.
        /// </summary>
        private void ShowImage()
        {

            // Restarts the channel timer when timed channel cycling is configured but the timer is
            // idle; Stop before Start resets its countdown.
            if (general.ChannelInterval > 0 && general.ChannelRepeat && ChannelTimer.Enabled == false)
            {
                ChannelTimer.Stop();
                ChannelTimer.Start();
            }


            ImageModule.ImageModule.Instance.OutputSize = general.Size;
            // A pic_count of -1 (the reset value from DeleteThread), or one at or past the list
            // end, returns here after only OutputSize has been updated.
            if (pic_count >= photoinfocollection.Count || pic_count < 0) return;

            if (channel.Downloaded)
            {
                ImageModule.ImageModule.Instance.SourcePath = null;
                // For a downloaded channel, an empty photo returns without touching SourceStream,
                // so the previous image stays assigned. The other branch clears SourceStream to
                // null first.
                if (photoinfocollection[pic_count].Bmp == null || photoinfocollection[pic_count].Bmp.Length == 0)
                {
                    return;
                }
                else
                {
                    ImageModule.ImageModule.Instance.SourceStream = Convert2Image(bmp2jpg(photoinfocollection[pic_count].Bmp, new System.Windows.Size(800, 480), general.AutoRotate == "1", true, true));
                }
            }
            else
            {
                ImageModule.ImageModule.Instance.SourcePath = null;
                if (photoinfocollection[pic_count].Bmp == null || photoinfocollection[pic_count].Bmp.Length == 0)
                {
                    ImageModule.ImageModule.Instance.SourceStream = null;
                    return;
                }
                else
                {
                    ImageModule.ImageModule.Instance.SourceStream = Convert2Image(bmp2jpg(photoinfocollection[pic_count].Bmp, new System.Windows.Size(800, 480), general.AutoRotate == "1", true, true));
                }
            }
            CancelShowMode();
            string source = channel.Resource.ToString();
            // now_pic_count changes only once an image was actually assigned. ChangeImage compares
            // it with pic_count to decide whether to advance.
            now_pic_count = pic_count;
            ProccessImageLayout();
            SendtoHardWareDispacher();
        }
        #endregion
        #region 切換+
        /// <summary>
        /// Queues SendtoHardWare on the dispatcher that owns ShowImageTimer without waiting. The
        /// background thread only calls BeginInvoke and ends, so this method returns before
        /// SendtoHardWare runs on that dispatcher's thread.
        /// </summary>
        private void SendtoHardWareDispacher()
        {
            Thread t1 = new Thread(
                      new ThreadStart(
                          delegate
                          {
                              ShowImageTimer.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UIAction(SendtoHardWare));
                          }));
            t1.IsBackground = true;
            t1.Start();
        }
        /// <summary>
        /// Moves the selection forward (flag true) or back (flag false) without rendering anything.
        /// It updates pic_count, the current album id and ShowMode, then posts SendPictureEvent or
        /// a channel message to ParentHandle. MainTimer is stopped on entry and restarted at the
        /// end only in play mode. Early returns leave it stopped unless that branch starts it
        /// itself.
        /// </summary>
        private void ChangeImage(bool flag)
        {
            // flag True ，下一張 ．False ，上一張
            if (channel == null) return;
            MainTimer.Enabled = false;
            MainTimer.Stop();
            // -1 is the reset value; treating it as 0 lets the first navigation start from the
            // first photo.
            if (pic_count == -1) pic_count = 0;

            // A pending channel change takes priority. While playing, it is consumed and turned
            // into a request for the next channel. Otherwise ChangeImage just returns and
            // MainTimer stays stopped.
            if (this.ChangeChannel && ShowInfoStatus.Instance.IS_SHOW_PLAY(this.ShowMode))
            {
                ChannelTimer.Stop();
                ChangeChannel = false;
                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, CCMessageDefine.MSG_CHANGE_NEXT_CHANNEL, 0, 0);
                return;
            }
            if (ChangeChannel) return;
            #region flag
            if (flag)
            {
                #region 最後一張
                // Counts photos across all albums of the channel. For example, albums with 3 and 2
                // photos give 5, so now_pic_count 4 is the last photo and triggers the
                // end-of-channel handling below, but only when the channel has more than one
                // album.
                int myphotocount = 0;
                foreach (AlbumInfo item in albuminfocollection)
                    myphotocount += (int)item.PhotoCount;
                if (now_pic_count >= myphotocount - 1 && albuminfocollection.Count > 1)
                {
                    int currentalbum = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                    // A next album whose PhotoCount is 0 is selected instead of ending the
                    // channel. ShowMode gets the 536870912 flag, the album id and CurrentAlbum
                    // advance, and the photo list is requested.
                    if (currentalbum + 1 < albuminfocollection.Count && albuminfocollection[currentalbum + 1].PhotoCount == 0)
                    {
                        ShowMode |= 536870912;
                        channel.CurrentAlbumId = albuminfocollection[currentalbum + 1].Id;
                        channel.CurrentAlbum++;
                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendPictureEvent, 0, 0);
                    }
                    else
                    {
                        // At the end of the channel the list is emptied. The channel then restarts
                        // when RepeatChannel is set, also restarts when timed channel cycling is
                        // on, and otherwise hands over to the next channel.
                        photoinfocollection.Clear();
                        if (RepeatChannel)
                        {
                            //跳到第一張
                            ChannelInfo tmp = channel;
                            // channel becomes null before the messages go out, so ChangeImage and
                            // CheckRunAction return early until a channel is assigned again. The
                            // Reading state is shown by queuing SetShowModeDispacher on
                            // spcifychreading's dispatcher from a background thread.
                            channel = null;
                            Thread temp = new Thread(new ParameterizedThreadStart(
                                (o) =>
                                {
                                    spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                                }
                                ));
                            Hashtable tmpp = new Hashtable();
                            tmpp.Add(ShowInfoStatus.SHOW_READING, 0);
                            temp.IsBackground = true;
                            temp.Start(tmpp);
                            // The channel GUID and the Downloaded flag go out as unmanaged strings
                            // from Marshal.StringToHGlobalAuto. Nothing here frees them, so the
                            // receiver of HadReadExternalMessage owns that memory.
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.HadReadExternalMessage,
                                         Marshal.StringToHGlobalAuto(tmp.CHGUID),
                                         Marshal.StringToHGlobalAuto(tmp.Downloaded.ToString()));
                        }
                        else if (!ChangeChannel && general.ChannelInterval > 0 && general.ChannelRepeat)
                        {
                            // Same restart sequence as for RepeatChannel. ChangeChannel is always
                            // false at this point, because a true value returned earlier.
                            ChannelInfo tmp = channel;
                            channel = null;
                            Thread temp = new Thread(new ParameterizedThreadStart(
                                (o) =>
                                {
                                    spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                                }
                                ));
                            Hashtable tmpp = new Hashtable();
                            tmpp.Add(ShowInfoStatus.SHOW_READING, 0);
                            temp.IsBackground = true;
                            temp.Start(tmpp);
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.HadReadExternalMessage,
                                         Marshal.StringToHGlobalAuto(tmp.CHGUID),
                                         Marshal.StringToHGlobalAuto(tmp.Downloaded.ToString()));
                        }
                        else
                        {
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, CCMessageDefine.MSG_CHANGE_NEXT_CHANNEL, 0, 0);
                        }
                    }
                    // Returns without restarting MainTimer; the next step is driven by the posted
                    // messages.
                    return;
                }
                else
                {
                    // Reached when the last photo of the channel is not yet displayed, or when the
                    // channel has at most one album. The loaded list counts as exhausted when the
                    // displayed photo is its last entry, or when the list is empty and no
                    // photo-list thread is running.
                    if ((now_pic_count >= photoinfocollection.Length - 1 && photoinfocollection.Length != 0 ) ||
                         ((GetPhotoList == null || GetPhotoList.IsAlive == false) && photoinfocollection.Count == 0))
                    {
                        // A photo-list thread that is still running means the list may still grow,
                        // so the call returns and MainTimer stays stopped.
                        if (GetPhotoList != null && GetPhotoList.IsAlive) return;

                        // Same album and channel switching as the end-of-channel case above,
                        // except that an album id not found in albuminfocollection (-1) never
                        // selects a next album.
                        int currentalbum = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                        if (currentalbum != -1 && currentalbum + 1 < albuminfocollection.Count &&
                            albuminfocollection[currentalbum + 1].PhotoCount == 0)
                        {
                            ShowMode |= 536870912;
                            channel.CurrentAlbumId = albuminfocollection[currentalbum + 1].Id;
                            channel.CurrentAlbum++;
                            SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendPictureEvent, 0, 0);
                        }
                        else
                        {
                            photoinfocollection.Clear();
                            if (RepeatChannel)
                            {
                                //跳到第一張
                                ChannelInfo tmp = channel;
                                channel = null;
                                Thread temp = new Thread(new ParameterizedThreadStart(
                                    (o) =>
                                    {
                                        spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                                    }
                                    ));
                                Hashtable tmpp = new Hashtable();
                                tmpp.Add(ShowInfoStatus.SHOW_READING, 0);
                                temp.IsBackground = true;
                                temp.Start(tmpp);
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.HadReadExternalMessage,
                                             Marshal.StringToHGlobalAuto(tmp.CHGUID),
                                             Marshal.StringToHGlobalAuto(tmp.Downloaded.ToString()));
                            }
                            else if (!ChangeChannel && general.ChannelInterval > 0 && general.ChannelRepeat)
                            {
                                ChannelInfo tmp = channel;
                                channel = null;
                                Thread temp = new Thread(new ParameterizedThreadStart(
                                    (o) =>
                                    {
                                        spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                                    }
                                    ));
                                Hashtable tmpp = new Hashtable();
                                tmpp.Add(ShowInfoStatus.SHOW_READING, 0);
                                temp.IsBackground = true;
                                temp.Start(tmpp);
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.HadReadExternalMessage,
                                             Marshal.StringToHGlobalAuto(tmp.CHGUID),
                                             Marshal.StringToHGlobalAuto(tmp.Downloaded.ToString()));
                            }
                            else
                            {
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, CCMessageDefine.MSG_CHANGE_NEXT_CHANNEL, 0, 0);
                            }
                        }
                        return;
                    }
                    else if (pic_count < end_index)
                    {
                        // Ordinary forward step inside the loaded range. If the current album
                        // reports no photos while a later album exists, the photo list is
                        // requested again and the step ends. When pic_count is already at or past
                        // end_index, none of this runs and only the timer restart at the end
                        // applies.
                        int currentalbum = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                        if (currentalbum != -1 && albuminfocollection.Count > currentalbum + 1 &&
                            albuminfocollection[currentalbum].PhotoCount == 0)
                        {
                            SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendPictureEvent, 0, 0);
                            return;
                        }
                        else
                        {
                            if (now_pic_count >= 0 && photoinfocollection.Length!=0 && photoinfocollection.Length > pic_count + 1)
                            {
                                // The next photo lies in another album when either its account or
                                // its album id differs, and that album then becomes current. If
                                // instead the next album in albuminfocollection reports zero
                                // photos, that album is selected, pic_count advances once and its
                                // list is requested.
                                if (photoinfocollection[pic_count].AlbumAccount != photoinfocollection[pic_count + 1].AlbumAccount ||
                                    photoinfocollection[pic_count].AlbumId != photoinfocollection[pic_count + 1].AlbumId)
                                {
                                    if (currentalbum + 1 < albuminfocollection.Count && albuminfocollection[currentalbum + 1].PhotoCount == 0)
                                    {
                                        ShowMode |= 536870912;
                                        channel.CurrentAlbumId = albuminfocollection[currentalbum + 1].Id;
                                        channel.CurrentAlbum++;
                                        if (now_pic_count != -1) pic_count++;
                                        SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendPictureEvent, 0, 0);
                                        return;
                                    }
                                    channel.CurrentAlbumId = photoinfocollection[pic_count + 1].AlbumId;
                                    SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                }
                            }

                            // Advances only while pic_count still equals the displayed index, so
                            // repeated calls before ShowImage runs move at most one photo ahead.
                            // With both at 3, pic_count becomes 4; a second call while
                            // now_pic_count is still 3 leaves it at 4.
                            if (now_pic_count != -1 && pic_count < end_index && pic_count == now_pic_count)
                            {
                                pic_count++;
                                Console.WriteLine("ChangeImage pic_count");
                                Console.WriteLine("MainTimer" + MainTimer.Interval.ToString());
                            }
                            DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendPictureEvent, 0, 0);
                        }
                    }
                }
                #endregion
            }
            else
            {
                #region 第一張
                // A backward step is allowed only when pic_count is above both 0 and start_index.
                // If the previous photo is in another album, the album switches first. When the
                // previous album reports zero photos, that album is selected, the parent gets
                // message 33024 + 32 with SHOW_NO_PHOTO, and its list is requested without moving
                // pic_count.
                if (pic_count > 0 && pic_count > start_index)
                {
                    if (pic_count < photoinfocollection.Count)
                    {
                        if (photoinfocollection[pic_count].AlbumAccount != photoinfocollection[pic_count - 1].AlbumAccount ||
                            photoinfocollection[pic_count].AlbumId != photoinfocollection[pic_count - 1].AlbumId)
                        {
                            int currentalbum = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                            if (currentalbum > 0 && albuminfocollection[currentalbum - 1].PhotoCount == 0)
                            {
                                ShowMode |= 536870912;
                                channel.CurrentAlbumId = albuminfocollection[currentalbum - 1].Id;
                                DFGeneralFunction.PInvoke.PostMessage(ParentHandle, 33024 + 32, ShowInfoStatus.SHOW_NO_PHOTO, 0);//show mode new
                                SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                                return;
                            }
                            channel.CurrentAlbumId = photoinfocollection[pic_count - 1].AlbumId;
                            SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                        }
                    }
                    // The decrement happens before indexing, so photoinfocollection[pic_count] is
                    // the newly selected photo and its album becomes current.
                    pic_count--;
                    channel.CurrentAlbumId = photoinfocollection[pic_count].AlbumId;
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendPictureEvent, 0, 0);
                }
                else if (pic_count == 0 && end_index > 0)
                {
                    // At the first photo, stepping back goes to the previous album. When the
                    // current album is the first or is not found (index 0 or -1), MainTimer
                    // restarts and nothing else changes.
                    int currentalbum = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                    if (currentalbum <= 0)
                    {
                        MainTimer.Start();
                        return;
                    }
                    ShowMode |= 536870912;
                    channel.CurrentAlbumId = albuminfocollection[currentalbum - 1].Id;
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, 33024 + 32, ShowInfoStatus.SHOW_NO_PHOTO, 0);//show mode new
                    SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, _ControlCenterMessage.SendPictureEvent, 0, 0);
                }
                else
                {
                    // Nothing to step back to, such as pic_count 0 with end_index 0: the timer is
                    // re-enabled and the call ends.
                    MainTimer.Enabled = true;
                    return;
                }
                #endregion
            }
            #endregion

            try
            {
                // Resumes automatic advance only in play mode; exceptions from the timer are
                // ignored.
                if (ShowInfoStatus.Instance.IS_SHOW_PLAY(this.ShowMode)
                        && MainTimer.Enabled == false)
                {
                    MainTimer.Start();
                }
            }
            catch (Exception ex)
            { }
        }
        #endregion


        /// <summary>
        /// Reports whether navigation can act. It returns false without a channel, and true when
        /// the current album is known but reports zero photos, even if no index is set. Otherwise
        /// it returns false while an index still holds a reset value from DeleteThread
        /// (now_pic_count or pic_count at -1, or end_index at 0).
        /// </summary>
        bool CheckRunAction()
        {
            if (channel == null)
                return false;
            int currentalbum = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
            if (currentalbum >= 0 && albuminfocollection[currentalbum].PhotoCount == 0)
                return true;
            if (now_pic_count <= -1 || pic_count <= -1 || end_index <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// Returns the window to its empty state: it stops the timers, marks the worker threads as
        /// cancelled, empties the photo and album lists and resets the navigation indexes. No
        /// thread is aborted here.
        /// </summary>
        private void DeleteThread()
        {
            Thread.Sleep(0);
            this.showLoadingIcon = false;

            this.MainTimer.Stop();
            this.ResendTimer.Stop();
            this.RetryTimer.Stop();
            this.GetPhotoTimeout.Stop();
            this.ChangeChannel = false;
            #region 關閉執行序
            // Cancellation is only recorded: the status entry keyed by the thread's Name becomes
            // Cancel, and is added if missing. The field is then cleared so later IsAlive checks
            // see null; nothing here stops the thread itself.
            if (this.GetWebImage != null)
            {
                if (this.GetWebImageStatus.ContainsKey(GetWebImage.Name))
                    GetWebImageStatus[GetWebImage.Name] = ThreadStatus.Cancel;
                else
                    GetWebImageStatus.Add(GetWebImage.Name, ThreadStatus.Cancel);
                this.GetWebImage = null;
            }

            if (this.GetPhotoList != null)
            {
                if (this.GetPhotolistStatus.ContainsKey(GetPhotoList.Name))
                    GetPhotolistStatus[GetPhotoList.Name] = ThreadStatus.Cancel;
                else
                    GetPhotolistStatus.Add(GetPhotoList.Name, ThreadStatus.Cancel);

                this.GetPhotoList = null;
            }

            #endregion

            try
            {
                // Waits at most 100 ms for the lock on photoinfocollection. If the lock is not
                // obtained, both collections keep their contents; they are cleared without the
                // lock only when the block throws.
                if (Monitor.TryEnter(photoinfocollection, 100))
                {
                    photoinfocollection.Clear();
                    albuminfocollection.Clear();
                    Monitor.Exit(photoinfocollection);
                }
            }
            catch (Exception ex)
            {
                photoinfocollection.Clear();
                albuminfocollection.Clear();
            }
            if (this.channel != null)
            {
                // The channel object itself is kept; only its album selection is cleared and its
                // layout set back to 1.
                this.channel.CurrentAlbumId = string.Empty;
                this.channel.ImageLayout = 1;
            }
            // -1 and 0 are the reset values the other methods test for: ShowImage's range check,
            // CheckRunAction and ChangeImage's -1 handling.
            now_pic_count = pic_count = -1;
            end_index = start_index = 0;
            // change_album is a one-shot flag. When it is set, current_album survives this reset,
            // and the flag is cleared either way.
            if (!this.change_album) current_album = 0;
            this.change_album = false;
            PluginInuse = null;


            buffer_size = 10;
            _PreviousPhoto = false;
            GC.Collect();

        }


        /// <summary>
        /// The argument must be a Thread; anything else makes the as-cast null and throws. Abort
        /// raises a ThreadAbortException in the target, and Join blocks the caller until that
        /// thread has ended. A full collection and a finalizer wait follow.
        /// </summary>
        void KillThread(object th)
        {
            (th as Thread).Abort();
            (th as Thread).Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private void OnRetryTimedEvent(Object s, EventArgs e)
        {

            RetryTimer.Stop();
            IPHostEntry IPHost = null;
            string hostname = Dns.GetHostName();

            try
            {
                IPHost = Dns.GetHostEntry(hostname);
            }
            catch (Exception ex)
            {
                {
                    RetryTimer.Start();
                    // A new DispatcherTimer is created only to reach the dispatcher of the thread
                    // running this handler. The background thread queues SetShowModeDispacher
                    // there with a one-entry Hashtable naming the show state.
                    DispatcherTimer spcifychreading = new DispatcherTimer();
                    Thread temp = new Thread(new ParameterizedThreadStart(
                        (o) =>
                        {
                            spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                        }
                        ));
                    Hashtable tmp = new Hashtable();
                    tmp.Add(ShowInfoStatus.SHOW_NO_CONNECTION, 0);
                    temp.IsBackground = true;
                    temp.Start(tmp);
                    return;
                }
            }
            string ip = IPHost.AddressList[0].ToString();
            bool HasInternet = ip != IPAddress.Parse("127.0.0.1").ToString();
            if (HasInternet == false)
            {
                RetryTimer.Start();
                DispatcherTimer spcifychreading = new DispatcherTimer();
                Thread temp = new Thread(new ParameterizedThreadStart(
                    (o) =>
                    {
                        spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                    }
                    ));
                Hashtable tmp = new Hashtable();
                tmp.Add(ShowInfoStatus.SHOW_NO_CONNECTION, 0);
                temp.IsBackground = true;
                temp.Start(tmp);
                return;
            }

            try
            {
                // Each photo resource maps to one host to resolve, and HD resolves the local host
                // again. Any other resource returns without restarting RetryTimer, ending the
                // retries. An exception here, including one from a null channel, is handled like a
                // failed lookup.
                if (channel.Resource == PhotoResource.Flickr)
                    IPHost = Dns.GetHostEntry("www.flickr.com");
                else if (channel.Resource == PhotoResource.PCHOME)
                    IPHost = Dns.GetHostEntry("publicapi.photo.pchome.com.tw");
                else if (channel.Resource == PhotoResource.Picasa)
                    IPHost = Dns.GetHostEntry("picasaweb.google.com");
                else if (channel.Resource == PhotoResource.HD)
                    IPHost = Dns.GetHostEntry(hostname);
                else
                    return;
            }
            catch (Exception ex)
            {
                {
                    RetryTimer.Start();
                    DispatcherTimer spcifychreading = new DispatcherTimer();
                    Thread temp = new Thread(new ParameterizedThreadStart(
                        (o) =>
                        {
                            spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                        }
                        ));
                    Hashtable tmp = new Hashtable();
                    tmp.Add(ShowInfoStatus.SHOW_NO_CONNECTION, 0);
                    temp.IsBackground = true;
                    temp.Start(tmp);
                    return;
                }
            }
            // The same loopback comparison, now on the resource host, decides the outcome.
            ip = IPHost.AddressList[0].ToString();
            HasInternet = ip != IPAddress.Parse("127.0.0.1").ToString();



            if (HasInternet)
            {
                DispatcherTimer spcifychreading = new DispatcherTimer();
                Thread temp = new Thread(new ParameterizedThreadStart(
                    (o) =>
                    {
                        spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                    }
                    ));
                Hashtable tmp = new Hashtable();
                tmp.Add(ShowInfoStatus.SHOW_READING, 0);
                temp.IsBackground = true;
                temp.Start(tmp);
                // Only a playing slideshow is asked to move to the next channel. Either way the
                // Reading state is shown and RetryTimer stays stopped.
                if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    DFGeneralFunction.PInvoke.PostMessage(ParentHandle, CCMessageDefine.MSG_CHANGE_NEXT_CHANNEL, 0, 0);
            }
            else
            {
                RetryTimer.Start();
                DispatcherTimer spcifychreading = new DispatcherTimer();
                Thread temp = new Thread(new ParameterizedThreadStart(
                    (o) =>
                    {
                        spcifychreading.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ParamUIAction(SetShowModeDispacher), o);
                    }
                    ));
                Hashtable tmp = new Hashtable();
                tmp.Add(ShowInfoStatus.SHOW_NO_CONNECTION, 0);
                temp.IsBackground = true;
                temp.Start(tmp);
            }
        }


        /// <summary>
        /// Runs once per info display, since ShowInfoTimer is stopped on entry. It may skip past an
        /// album that reports zero photos, or pin every index to the last photo when the current
        /// album is the last one. Otherwise it sets MainTimer to 100 ms, restarts it in play mode
        /// and runs CancelShowMode.
        /// </summary>
        private void OnShowInfoTimedEvent(Object s, EventArgs e)
        {
            if (!this.ChangeChannel && general.ChannelInterval > 0 && general.ChannelRepeat && ChannelTimer.Enabled == false)
            {
                ChannelTimer.Start();
            }
            ShowInfoTimer.Stop();
            if (channel != null)
            {
                int currentalbum = albuminfocollection.SearchIndexbyAlbumID(channel.CurrentAlbumId);
                // The skip needs a later album to exist. When that following album also reports
                // zero photos, ShowMode gets the 536870912 flag, both timers stop, and the parent
                // is told SHOW_NO_PHOTO through message 33024 + 32.
                if (currentalbum != -1 && currentalbum + 1 < albuminfocollection.Count && albuminfocollection[currentalbum].PhotoCount == 0)
                {
                    channel.CurrentAlbumId = albuminfocollection[currentalbum + 1].Id;
                    SendMsgExToDFTM.Invoke(UIActionMsg.MSG_CHANGE_NOW_CHANNEL, channel, CCMessageDefine.MSG_GET_PHOTO_LIST, CCMessageDefine.MSG_IMAGE_READY, null, null);
                    if (currentalbum != -1 && albuminfocollection[currentalbum + 1].PhotoCount == 0)
                    {
                        ShowMode |= 536870912;
                        MainTimer.Stop();
                        ShowInfoTimer.Stop();
                        DFGeneralFunction.PInvoke.PostMessage(ParentHandle, 33024 + 32, ShowInfoStatus.SHOW_NO_PHOTO, 0);//show mode new
                        return;
                    }
                }
                else if (currentalbum != -1 && albuminfocollection.Length <= currentalbum + 1)
                {
                    // On the last album every index is set to the last list position. With 5
                    // photos all four become 4; with an empty list they become -1.
                    pic_count = now_pic_count = start_index = end_index = photoinfocollection.Length - 1;
                    if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
                    {
                        MainTimer.Interval = 100;
                        MainTimer.Start();
                    }
                    return;
                }
            }
            try
            {
                // MainTimer is left at 100 ms; nothing in this method restores a longer interval.
                MainTimer.Interval = 100;
            }
            catch (Exception ex)
            { }
            MainTimer.Stop();
            if (ShowInfoStatus.Instance.IS_SHOW_PLAY(ShowMode))
            {

                MainTimer.Start();
            }
            Thread t1 = new Thread(
                        new ThreadStart(
                            delegate
                            {
                                // Invoke is synchronous, but it blocks only this background
                                // thread, not the handler, until CancelShowMode has run on
                                // cancellayout's dispatcher.
                                cancellayout.Dispatcher.Invoke(DispatcherPriority.Normal, new UIAction(CancelShowMode));
                            }));
            t1.IsBackground = true;
            t1.Start();

        }


        /// <summary>
        /// Refreshes the channel and album texts, then uses ShowMode to choose which labels appear.
        /// Channel-info mode shows the index and name and leaves the album name's visibility as it
        /// was. Channel-and-album mode makes the album name visible and starts all three, but
        /// leaves the index and name visibility unchanged. Any other mode hides all three.
        /// </summary>
        void ShowChannelInfo()
        {
            FillChannelInfo();
            FillAlbumInfo();
            if (ShowInfoStatus.Instance.IS_SHOW_CHANNEL_INFO(ShowMode))
            {
                ImageModule.ImageModule.Instance.ChannelIndexVisibility = System.Windows.Visibility.Visible;
                ImageModule.ImageModule.Instance.ChannelNameVisibility = System.Windows.Visibility.Visible;
                ImageModule.ImageModule.Instance.BeginChannelIndex();
                ImageModule.ImageModule.Instance.BeginChannelName();
            }
            else if (ShowInfoStatus.Instance.IS_SHOW_CHANNEL_ALBUM_INFO(ShowMode))
            {
                ImageModule.ImageModule.Instance.AlbumNameVisibility = System.Windows.Visibility.Visible;
                ImageModule.ImageModule.Instance.BeginChannelIndex();
                ImageModule.ImageModule.Instance.BeginChannelName();
                ImageModule.ImageModule.Instance.BeginAlbumName();
            }
            else
            {
                ImageModule.ImageModule.Instance.ChannelIndexVisibility = System.Windows.Visibility.Hidden;
                ImageModule.ImageModule.Instance.ChannelNameVisibility = System.Windows.Visibility.Hidden;
                ImageModule.ImageModule.Instance.AlbumNameVisibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
