/*
 * Renders the current photo once for each resolution the device server `ds` asks for, sends those
 * JPEG bytes and the photo to it, and runs the queue of background download threads for channels.
 * GetSendHWImage and SendtoHardWare both get resolution strings from `ds`, turn each one into an
 * angle and a size with Str2AngleResolution, have the active plugin (or the saved file) produce an
 * image, and encode it with bmp2jpg. They send the resulting table through Send2ServerBMP before
 * calling changepic, and GetSendHWImage also sets the overlay text on ImageModule.Instance2
 * according to ShowMode. These members share now_pic_count, photoinfocollection, channel and
 * PluginInuse with the rest of the form. OnDownloadTimerEvent runs on each DownloadTimer tick and
 * brings DownloadHash (threads keyed by channel GUID), DownloadList, SuspendDownloadList,
 * ResumeDownloadList and the two PluginOcupy slots back into step, starting at most one new thread
 * per tick.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

using System.Timers; // InBuildTimer
using WAITIMER = System.Timers.Timer;


using System.Windows;
using System.Windows.Media;

//Digital Frame
using DigitalFrame.GeneralFunction;
using DigitalFrame.StructureDefine;
using DigitalFrame.MessageDefine;
using DigitalFrame.XMLModule;
using DigitalFrame.ImageModule;
using DigitalFrame.HostPluginModule;
using DigitalFrame.PluginInterface;
using DigitalFrame.SettingManager;

//DF server
using DigitalFrameServer;


using WPF=System.Windows.Controls;
using System.Windows.Threading; 

using System.Threading;
using System.Web;

namespace DigitalFrame
{	
	public partial class DFControlCenter : System.Windows.Forms.Form
	{
		#region 傳送照片到硬體部份的程式

		/// <summary>
		/// The argument must be a PhotoInfo, because the cast throws for any other type. The method
		/// changes this same object: Bmp may be replaced, and Id is overwritten near the end.
		/// </summary>
		private void GetSendHWImage(object photo)
		{
			PhotoInfo info = (PhotoInfo)photo;
			// Makes the channel's current album follow the album of the photo being sent before
			// anything is rendered.
			if( info.AlbumId != channel.CurrentAlbumId) {
				channel.CurrentAlbumId = info.AlbumId;
			}
			//傳送影像送到硬體
			List<string> li = ds.GetRequireResolution();
			// When the server asks for no resolutions, the method returns here, before
			// SendPhotoComplete is cleared, so no bytes are sent, no overlay text changes and
			// changepic is not called.
			if(li.Count == 0) {
				return;
			}
			// SendPhotoComplete is only cleared here and is not set back anywhere in this method.
			SendPhotoComplete = false; 
			// angle and size are shared by every pass of the loop; each pass hands them by ref to
			// Str2AngleResolution for that pass's resolution string.
			int angle = 0;
			System.Windows.Size size = new System.Windows.Size();
			byte[] byteArray = null;
			// Maps each resolution string to its JPEG bytes. Hashtable.Add throws on a key that is
			// already present, so a resolution string repeated in the list would throw at the Add
			// below.
			Hashtable AngleResolution = new Hashtable();

			foreach(string str in li) {

				// A resolution string adds no entry at all when there is neither a plugin in use
				// nor a downloaded channel; the same happens when Bmp is null or empty.
				if(PluginInuse != null || channel.Downloaded) {
					
					Str2AngleResolution(str, ref angle, ref size);
					
					if(info.Bmp != null && info.Bmp.Length != 0){
						if(channel.Downloaded) {
							// With no braces, this condition governs only the try block. For this
							// plugin id and a 90-degree target, the bitmap is swapped for a
							// sibling file whose name has "_V" before ".jpg", for example "a.jpg"
							// becomes "a_V.jpg". The swap is stored on the caller's info, so later
							// resolution strings use it too. Replace changes every ".jpg" in the
							// full path, and the empty catch leaves Bmp unchanged on any failure.
							if(channel.Downloaded && channel.PluginGUID == "{60595777-5B25-4924-B892-BCC6BF56B1D3}" && angle == 90 )
							try{
								System.IO.FileInfo fi = new FileInfo(info.SavePath);
								if(fi.Exists)
								{
									string  siblingPath = fi.FullName.Replace(".jpg", "_V.jpg");
									System.IO.FileInfo ft = new FileInfo(siblingPath);
									if(ft.Exists)
									{
								
										FileStream Fs = new FileStream(ft.FullName, System.IO.FileMode.Open, FileAccess.Read,
											FileShare.Read);
										System.Drawing.Image newfile = System.Drawing.Image.FromStream(Fs, false, false);
										info.Bmp = image2array(newfile);
									}
									
								}
							}
							catch(System.Exception)
							{
							}
							// Works on a clone so the caller's Orientation is left alone. A null
							// or empty Orientation becomes "0" so the int.Parse calls below get a
							// number.
							PhotoInfo tempInfo = new DigitalFrame.StructureDefine.PhotoInfo();
							tempInfo = info.Clone();
							if(tempInfo.Orientation == "" || tempInfo.Orientation == null)
								tempInfo.Orientation = "0";
							

							// The decoded image is disposed right after the check. When
							// GetRotateAngle finds a rotation in the image itself, Orientation is
							// reset to "0", so no extra angle from Orientation is added below.
							using(System.Drawing.Image decoded = Convert2Image(info.Bmp))
							if(DFGeneralFunction.GetRotateAngle(decoded) != RotateFlipType.RotateNoneFlipNone)
								tempInfo.Orientation = "0";
							
							// With no plugin, an empty array is stored, so this resolution key
							// still reaches Send2ServerBMP.
							if ( PluginInuse != null ) 
							{
								// The photo's Orientation is added to the target angle, modulo
								// 360; for example, a target of 90 with Orientation "270" gives
								// 360 % 360 = 0. In the mode-4 layout, a 0-degree target is
								// encoded at 528x480 and a 90-degree target at 503x480; every
								// other case uses the size parsed from the resolution string. The
								// combined angle stays in `angle` afterwards.
								if ( ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode) && angle == 0) 
								{
									// M4 比例問題，有空格
									angle += int.Parse( tempInfo.Orientation );
									angle %= 360;
									// The third bmp2jpg argument is true only when
									// general.AutoRotate is "1".
									byteArray = bmp2jpg(PluginInuse.ProcessPhoto( channel.Clone() , angle, (int)size.Width, (int)size.Height, tempInfo), new System.Windows.Size(528,480), general.AutoRotate == "1", true, false, true);
								}
								else if ( ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode) && angle == 90)
								{
									// M4 兩張垂直平移
									angle += int.Parse( tempInfo.Orientation );
									angle %= 360;
									byteArray = bmp2jpg(PluginInuse.ProcessPhoto( channel.Clone() , angle, (int)size.Width, (int)size.Height, tempInfo), new System.Windows.Size(503,480), general.AutoRotate == "1", true, false, true);
								}
								else
								{
									angle += int.Parse( tempInfo.Orientation );
									angle %= 360;
									byteArray = bmp2jpg(PluginInuse.ProcessPhoto( channel.Clone() , angle, (int)size.Width, (int)size.Height, tempInfo), size, general.AutoRotate == "1", true, true);
								}
							}
							else
							{
								byteArray = new byte[0];
							}
						}
						else {
							// This path is for channels that are not downloaded: the same
							// Orientation and layout handling as above, without the "_V" file swap
							// and without the check on the decoded image's rotation.
							PhotoInfo tempInfo = new DigitalFrame.StructureDefine.PhotoInfo();
						
							tempInfo = info.Clone();
							if(tempInfo.Orientation == "" || tempInfo.Orientation == null)
								tempInfo.Orientation = "0";
						

							if ( PluginInuse != null ) 
							{
								if ( ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode) && angle == 0) 
								{
									// M4 比例問題，有空格
									angle += int.Parse( tempInfo.Orientation );
									angle %= 360;
									byteArray = bmp2jpg(PluginInuse.ProcessPhoto( channel.Clone() , angle, (int)size.Width, (int)size.Height, tempInfo), new System.Windows.Size(528,480), general.AutoRotate == "1", true, false, true);
								}
								else if ( ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode) && angle == 90)
								{
									// M4 兩張垂直平移
									angle += int.Parse( tempInfo.Orientation );
									angle %= 360;
									byteArray = bmp2jpg(PluginInuse.ProcessPhoto( channel.Clone() , angle, (int)size.Width, (int)size.Height, tempInfo), new System.Windows.Size(503,480), general.AutoRotate == "1", true, false, true);
								}
								else
								{
									angle += int.Parse( tempInfo.Orientation );
									angle %= 360;
									byteArray = bmp2jpg(PluginInuse.ProcessPhoto( channel.Clone() , angle, (int)size.Width, (int)size.Height, tempInfo), size, general.AutoRotate == "1", true, true);
								}
							}
							else
							{
								byteArray = new byte[0];
							}
						}
						AngleResolution.Add(str, byteArray);
					}
				}
			}
			
			// All renderings go to the server in one call after the loop, even when the table
			// ended up empty.
			ds.Send2ServerBMP(AngleResolution);
			
			// When ShowMode is layout 2, 3 or 4 but the channel's own layout is not mode 2, the
			// channel is forced to layout 1 and CheckLayoutMode re-evaluates it before the overlay
			// text is set.
			if ((channel != null) && (!ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(channel.ImageLayout)))
			{
				if ( ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode) ||  ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode)|| ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode))
				{
					channel.ImageLayout = 1;
					CheckLayoutMode();
				}
			}
			//底下顯示時間
			if ( ShowInfoStatus.Instance.IS_SHOW_NORMAL_LAYOUT(ShowMode) )
			{
				// In the normal layout only the EXIF time is shown, and it is blanked when
				// ShowDateTime is off.
				ImageModule.ImageModule.Instance2.EXIFTimeText = ChangeDateTimeFormat(info.ExifDateTime ,general.DateFormat, general.TimeFormat);
                if (!general.ShowDateTime)
                    ImageModule.ImageModule.Instance2.EXIFTimeText = "";
			}
			else if ( ShowInfoStatus.Instance.IS_SHOW_MODE2_LAYOUT(ShowMode) )
			{
				//設定channel名稱
				string pluginname = "";
				// Uses the loaded plugin's name in the user's language and falls back to the
				// channel's Resource when the name is empty, giving for example "Name  - "
				// followed by the resource.
				if ( channel.PluginGUID != null && Plugins.ContainsKey(channel.PluginGUID) ) 
				{
					pluginname = ((DFPlugin)Plugins[channel.PluginGUID]).GetPluginName(general.Language);
				}

				if( pluginname == "") 
					pluginname = channel.Resource.ToString();
			
				ImageModule.ImageModule.Instance2.ChannelNameText = channel.Name + "  - " + pluginname;
			
				//找出Album的名稱
				foreach(AlbumInfo dinfo in albuminfocollection)
				{
					if(dinfo.Id == photoinfocollection[now_pic_count].AlbumId)
					{
						if(dinfo.Id == "DORMETRO-Untitled-Album")
						{
							ImageModule.ImageModule.Instance2.AlbumNameText =" ";
							if(info.Title != null && info.Title != string.Empty)
							{
								ImageModule.ImageModule.Instance2.AlbumNameText = info.Title;
							}
							break;
						}
						else
						{
							ImageModule.ImageModule.Instance2.AlbumNameText = dinfo.Title;
							break;
						}
					}
				}
                ImageModule.ImageModule.Instance2.PhotoIndicatorText = photoinfocollection[now_pic_count].PhotoIndicator;

				// The time is shown only when the current index is non-negative and end_index is
				// positive; otherwise it is blanked.
				if( now_pic_count >= 0 && end_index > 0 )
					ImageModule.ImageModule.Instance2.EXIFTimeText = ChangeDateTimeFormat(photoinfocollection[now_pic_count].ExifDateTime ,general.DateFormat, general.TimeFormat);
				else
					ImageModule.ImageModule.Instance2.EXIFTimeText = "";

                if (!general.ShowDateTime)
                    ImageModule.ImageModule.Instance2.EXIFTimeText = "";
			}
			else if ( ShowInfoStatus.Instance.IS_SHOW_MODE3_LAYOUT(ShowMode) )
			{

				// idx adds up the PhotoCount of every album that comes before the matching album
				// in albuminfocollection.
				double idx = 0;
				foreach(AlbumInfo dinfo in albuminfocollection)
				{
					if(dinfo.Id == photoinfocollection[now_pic_count].AlbumId)
					{
						double page = dinfo.PhotoCount;
						if(dinfo.Id == "DORMETRO-Untitled-Album")
						{
							ImageModule.ImageModule.Instance2.AlbumNameText =" ";
							if(info.Title != null && info.Title != string.Empty)
							{
								ImageModule.ImageModule.Instance2.AlbumNameText = info.Title;
							}
						}
						else
						{
							ImageModule.ImageModule.Instance2.AlbumNameText = dinfo.Title;
						}
				
						break;
					}
					idx += dinfo.PhotoCount ;
				}
			
				// The description is assigned while DescriptionLinesShownOnce is 2, and the value
				// is set back to 1 right after.
				ImageModule.ImageModule.Instance2.DescriptionLinesShownOnce = 2;

				if( now_pic_count >= 0 && end_index > 0 )
					ImageModule.ImageModule.Instance2.DescriptionText = photoinfocollection[now_pic_count].Description;
				else
					ImageModule.ImageModule.Instance2.DescriptionText = "";

				ImageModule.ImageModule.Instance2.DescriptionLinesShownOnce = 1;

				// This index check guards the PhotoIndicator read against a now_pic_count past the
				// end of the collection.
				if( now_pic_count >= 0 && photoinfocollection.Length > now_pic_count)
                    ImageModule.ImageModule.Instance2.PhotoIndicatorText = photoinfocollection[now_pic_count].PhotoIndicator;

				if( now_pic_count >= 0 && end_index > 0 )
					ImageModule.ImageModule.Instance2.EXIFTimeText = ChangeDateTimeFormat(photoinfocollection[now_pic_count].ExifDateTime ,general.DateFormat, general.TimeFormat);
				else
					ImageModule.ImageModule.Instance2.EXIFTimeText = "";

                if (!general.ShowDateTime)
                    ImageModule.ImageModule.Instance2.EXIFTimeText = "";
			}
			else if ( ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode) )
			{
				//找出Album的名稱
				foreach(AlbumInfo dinfo in albuminfocollection)
				{
					if(dinfo.Id == photoinfocollection[now_pic_count].AlbumId)
					{
						if(dinfo.Id == "DORMETRO-Untitled-Album")
						{
							ImageModule.ImageModule.Instance2.AlbumNameText =" ";
							if(info.Title != null && info.Title != string.Empty)
							{
								ImageModule.ImageModule.Instance2.AlbumNameText = info.Title;
							}
							break;
						}
						else
						{
							ImageModule.ImageModule.Instance2.AlbumNameText = dinfo.Title;
							break;
						}
					}
				}
				
				
				//設定channel 名稱
				ImageModule.ImageModule.Instance2.ChannelNameText = channel.Name;

				//設定plugin 名稱
				string pluginname = "";
				if ( channel.PluginGUID != null && Plugins.ContainsKey(channel.PluginGUID) ) 
				{
					pluginname = ((DFPlugin)Plugins[channel.PluginGUID]).GetPluginName(general.Language);
				}

				if( pluginname == "") 
					pluginname = channel.Resource.ToString();

				ImageModule.ImageModule.Instance2.ResourceText = "- " + pluginname;

				if( now_pic_count >= 0 && end_index > 0 )
				{
					// In mode 4, non-empty EXIF data replaces the description, and IsExifinfo
					// records which of the two is being shown.
					if(photoinfocollection[now_pic_count].ExifData != null && photoinfocollection[now_pic_count].ExifData != "")
					{
						ImageModule.ImageModule.Instance2.IsExifinfo = true;
						ImageModule.ImageModule.Instance2.DescriptionText = photoinfocollection[now_pic_count].ExifData;
					}
					else
					{
						ImageModule.ImageModule.Instance2.IsExifinfo = false;
						ImageModule.ImageModule.Instance2.DescriptionText = photoinfocollection[now_pic_count].Description;
					}	
				}
				else
					ImageModule.ImageModule.Instance2.DescriptionText = "";

				ImageModule.ImageModule.Instance2.DescriptionLinesShownOnce = 1;

				if( now_pic_count >= 0 && photoinfocollection.Length > now_pic_count)
                    ImageModule.ImageModule.Instance2.PhotoIndicatorText = photoinfocollection[now_pic_count].PhotoIndicator;

				if( now_pic_count >= 0 && end_index > 0 )
					ImageModule.ImageModule.Instance2.EXIFTimeText = ChangeDateTimeFormat(photoinfocollection[now_pic_count].ExifDateTime ,general.DateFormat, general.TimeFormat);
				else
					ImageModule.ImageModule.Instance2.EXIFTimeText = "";

                if (!general.ShowDateTime)
                    ImageModule.ImageModule.Instance2.EXIFTimeText = "";
			}

			// Applies the mode-4 EXIF override again after all the layout branches; it has an
			// effect only when ShowMode is mode 4.
			if( now_pic_count >= 0 && end_index > 0 )
			{
				if( ShowInfoStatus.Instance.IS_SHOW_MODE4_LAYOUT(ShowMode) )
				{
					if( photoinfocollection[now_pic_count].ExifData != null && photoinfocollection[now_pic_count].ExifData != "")
					{
						ImageModule.ImageModule.Instance2.IsExifinfo = true;
						ImageModule.ImageModule.Instance2.DescriptionText = photoinfocollection[now_pic_count].ExifData;
					}
				}
			}
		
			//傳送照片
			int tempint = now_pic_count + 1;
			// Id becomes the 1-based position of the photo, so a now_pic_count of 4 gives "5";
			// this is written into the caller's PhotoInfo.
			info.Id = tempint.ToString();
			// The photo notice goes out only after Send2ServerBMP has uploaded its renderings.
			ds.changepic(ShowMode, info);

			//20120727 : 強制傳送LoadingIcon
			if( showLoadingIcon )
			{
				// Stopping and then starting the timer restarts its interval from now.
				SendShowLoadingIconToDeviceTimer.Stop();
				SendShowLoadingIconToDeviceTimer.Start();
			}
		}
			//傳送照片
		private void SendImageToHW()
		{
			// Sends changepic for the current ShowMode with an empty PhotoInfo and uploads no
			// bitmaps.
			ds.changepic(ShowMode, new DigitalFrame.StructureDefine.PhotoInfo());
		}
		/// <summary>
		/// A null argument re-sends the current photo, as a clone, through GetSendHWImageThread.
		/// Otherwise the argument must be a Hashtable with int keys and string values; only the
		/// last entry enumerated is kept, and an empty table sends message 0 with "".
		/// </summary>
		private void SendtoHWDispacher(object hashinfo)
		{
			Hashtable hash = new Hashtable();
			if(hashinfo == null)
			{
				//根據更新照片類型決定呼叫的函式
				GetSendHWImageThread(photoinfocollection[now_pic_count].Clone());
				return;
			}
			else{
				hash = (Hashtable)hashinfo;
				int msg = 0;
				string str = "";
				foreach(System.Collections.DictionaryEntry de in hash)
				{
					msg = (int)de.Key;
					str = (string)de.Value;
				}
				GetSendHWmsgThread(msg, str);
			}
		}

		

		private void SendtoHardWare()
		{
			// Uses pic_count, not now_pic_count, to decide that there is a photo to send; it
			// returns when pic_count is -1, the collection is empty, or pic_count is past its end.
			if( (this.pic_count == -1) || (this.photoinfocollection.Count == 0) || ( this.pic_count >= this.photoinfocollection.Count ) )
			{
				return;
			}
		
			//傳送影像送到硬體

			List<string> li = ds.GetRequireResolution();

			if( li.Count == 0 ) 
				return;

			int angle = 0;
			System.Windows.Size size = new System.Windows.Size();
			byte[] byteArray = null;
			Hashtable AngleResolution = new Hashtable();

			foreach(string str in li)
			{
				if(PluginInuse != null || channel.Downloaded)
				{
					Str2AngleResolution(str, ref angle, ref size);
					if(photoinfocollection[now_pic_count].Bmp != null && photoinfocollection[now_pic_count].Bmp.Length != 0)
					{
						// A downloaded channel rotates the saved file by the target angle and
						// always encodes at 800x480, ignoring the parsed size. Unlike
						// GetSendHWImage, neither branch applies the photo's Orientation.
						if(channel.Downloaded) {
							//20120427修改轉檔Bug
							byteArray = bmp2jpg(image2array(DFGeneralFunction.RotatebyAngle((RotateFlipType)DFGeneralFunction.ConvertAngle2String(false, angle.ToString()), photoinfocollection[now_pic_count].SavePath))
								, new System.Windows.Size(800, 480), false, false, false);
						}
						else {
							PhotoInfo tempInfo = new DigitalFrame.StructureDefine.PhotoInfo();
							tempInfo = photoinfocollection[now_pic_count].Clone();
							if ( PluginInuse != null ) 
							{
								byteArray = bmp2jpg(PluginInuse.ProcessPhoto( channel.Clone() , angle, (int)size.Width, (int)size.Height, tempInfo), size, false, false, false);
							}
							else
							{
								byteArray = new byte[0];
							}
						}
						AngleResolution.Add(str,byteArray);
					}
				}
			}
			
			ds.Send2ServerBMP(AngleResolution);

			// Outside browse layout only the current photo is sent. In browse layout up to three
			// consecutive photos are sent, depending on end_index: with now_pic_count 5, an
			// end_index of 8 sends photos 5, 6 and 7, and an end_index of 7 sends 5 and 6.
			bool isBrowse = ShowInfoStatus.Instance.IS_SHOW_BROWSE_LAYOUT(ShowMode);
			
			if( now_pic_count >= 0 && photoinfocollection.Count > 0 && !isBrowse )
			{
				ds.changepic(ShowMode, photoinfocollection[now_pic_count], null, null);
			}
			else if ( now_pic_count >= 0 && photoinfocollection.Count > 0 )
			{
				if( isBrowse )
				{
					//Checke有三張以上照片沒
					if( end_index > now_pic_count + 2  )
					{
						ds.changepic(ShowMode, photoinfocollection[now_pic_count], photoinfocollection[now_pic_count + 1], photoinfocollection[now_pic_count + 2] );
					}
					else if( end_index > now_pic_count + 1 )
					{
						ds.changepic(ShowMode, photoinfocollection[now_pic_count], photoinfocollection[now_pic_count + 1], null );
					}
					else
					{
						ds.changepic(ShowMode, photoinfocollection[now_pic_count], null, null );
					}
				}
			}

		}

		/// <summary>
		/// Sends only the current photo notice, without uploading renderings, and does nothing
		/// while now_pic_count is negative.
		/// </summary>
		private void send2hw()
		{
			if( now_pic_count >= 0 ) 
			{
				ds.changepic(ShowMode, photoinfocollection[now_pic_count], null, null);
			}
		}

		/// <summary>
		/// obj must be a Hashtable with int keys and string values. The last entry enumerated wins;
		/// the method clears SendPhotoComplete and restarts the loading-icon timer the same way
		/// GetSendHWImage does.
		/// </summary>
		private void SendMSGtoHardWare(object obj)
		{
			Hashtable AngleResolution = (Hashtable)obj;
			int msg = 0;
			string str = "";
			SendPhotoComplete = false; 

			foreach(System.Collections.DictionaryEntry de in AngleResolution)
			{
				msg = (int)de.Key;
				str = (string)de.Value;
			}
			ds.changepic(msg, str);
			
			//20120727 : 強制傳送LoadingIcon
			if( showLoadingIcon )
			{
				SendShowLoadingIconToDeviceTimer.Stop();
				SendShowLoadingIconToDeviceTimer.Start();
			}
		}
	
		/// <summary>
		/// Sends the same notice as send2hw, and `msg` does not change what is sent.
		/// </summary>
		private void SendtoHardWare(int msg)
		{
			if( now_pic_count >= 0 ) 
			{
				ds.changepic(ShowMode, photoinfocollection[now_pic_count], null, null);
			}
		}
		  
		#endregion

		#region FindPluginInuse
		/// <summary>
		/// PluginInuse is changed only when the channel's GUID is a key in Plugins; otherwise it
		/// keeps its earlier value.
		/// </summary>
		private void FindPluginInuse()
		{
			//Set Plugin in use depending on Source Comboobox
			if ( channel != null && channel.PluginGUID != null && Plugins.ContainsKey(channel.PluginGUID) ) 
			{
				PluginInuse = (DFPlugin)Plugins[channel.PluginGUID];
				
				//插件解開出現問題，不可以再重新抓照片、傳送照片到接收端
				if ( PluginInuse == null )
				{
					// For a null plugin entry, ShowInfoTimer is restarted, the parent window is
					// sent ERROR_DLL_CANT_LOAD, and SendChannelInfo is skipped.
					ShowInfoTimer.Stop();
					ShowInfoTimer.Start();
					DFGeneralFunction.PInvoke.PostMessage(ParentHandle,FormWinMessage.ERROR_HAPPEN,(int)FormWinMessage.ERROR_HAPPEN_ARG.ERROR_DLL_CANT_LOAD,0);
					return;
				}

				DFPluginModule.Instance.SendChannelInfo(PluginInuse, channel);
			}

		}
		#endregion

		#region OnDownloadTimer
		private void OnDownloadTimerEvent(object s, EventArgs e)
		{
			// The timer stays stopped while the tables are updated; every exit path below starts
			// it again, so polling continues.
			DownloadTimer.Stop();
			//找出結束的Thread
			object KeyCheck = null;
			// When several threads have finished, only the last one seen is kept in KeyCheck; the
			// others are handled on later ticks.
			foreach (DictionaryEntry de in DownloadHash)
			{
				if ( (de.Value as Thread).ThreadState == System.Threading.ThreadState.Stopped )
					Console.WriteLine("SomeProblem With Thread");
				if ( !(de.Value as Thread).IsAlive )
				{
					KeyCheck = de.Key;
				}
			}

			//從下載隊列移除已下載完畢
			if ( KeyCheck != null ) 
			{
				// For the finished channel, frees the PluginOcupy slot that holds its GUID. Unless
				// its status is Reget, it sends the reset-download notice and removes the channel
				// from DownloadList, so a Reget entry stays queued to run again. Its status then
				// returns to Normal.
				for ( int i = 0 ; i < DownloadList.Count; i++ ) 
				{
					if ( (string)KeyCheck == DownloadList[i].CHGUID )
					{
						//PluginOcupy Flag Reset
						foreach (DictionaryEntry dPO in PluginOcupy)
						{
							if ( (string)dPO.Value == DownloadList[i].CHGUID )
							{
								PluginOcupy[dPO.Key] = string.Empty;
								break;
							}
						}

						//Check Pause Thread Resume 
						if ( DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(KeyCheck) )
						{
							if ( (ThreadStatus)DownloadThreadStatus[KeyCheck] != ThreadStatus.Reget )
							{
								SendMsgExToDFTM(ServerMessage.DF_REQUEST_RESETDOWNLOAD, DownloadList[i], ServerMessage.DF_RESET_DOWNLOAD_COMPLETE, null, null ,null);
								DownloadList.RemoveAt(i);
							}
							DownloadThreadStatus[KeyCheck] = ThreadStatus.Normal;
						}
						else
						{
							SendMsgExToDFTM(ServerMessage.DF_REQUEST_RESETDOWNLOAD, DownloadList[i], ServerMessage.DF_RESET_DOWNLOAD_COMPLETE, null, null ,null);
							DownloadList.RemoveAt(i);
						}
						break;
					}
				}
				// The finished thread leaves DownloadHash even when no DownloadList entry matches
				// it.
				DownloadHash.Remove(KeyCheck);
			}

			//Check Suspend Thread show need Resume?
			//List多一份針對Collection
			List<object> objectlist = new System.Collections.Generic.List<object>();
			// A running thread that is also in SuspendDownloadList moves over: its Thread is
			// stored there, it is marked Pause if alive, and it is dropped from DownloadHash so it
			// no longer counts toward the limit.
			foreach (DictionaryEntry de in DownloadHash)
			{
				foreach (DictionaryEntry des in SuspendDownloadList)
				{
					if ( (string)des.Key == (string)de.Key )
					{
						SuspendDownloadList[des.Key] = (Thread)de.Value;

						if ( (de.Value  as Thread).IsAlive )
						{
							if ( DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(des.Key) )
							{
								DownloadThreadStatus[des.Key] = ThreadStatus.Pause; 
							}
							else
							{
								DownloadThreadStatus.Add(des.Key,ThreadStatus.Pause); 
							}
						}

						if ( (de.Value  as Thread).ThreadState == System.Threading.ThreadState.Stopped )
							Console.WriteLine("SomeProblem With Thread");

						objectlist.Add(de.Key);
						break;
					}
				}
			}
			
			//Remove From Original
			foreach (object o in objectlist)
			{
				DownloadHash.Remove(o);
			}

			objectlist.Clear();

			//加入需要重新啟動的  actual release
			foreach (ChannelInfo inf in ResumeDownloadList)
			{
				// Each resume request gets a suspend entry, with a null thread if none exists, so
				// the loop below can match it.
				if ( !SuspendDownloadList.ContainsKey(inf.CHGUID) )
				{
					SuspendDownloadList.Add(inf.CHGUID, null);
				}
			}

			foreach (DictionaryEntry de in SuspendDownloadList)
			{
				foreach (ChannelInfo inf in ResumeDownloadList)
				{

					if ( inf.CHGUID == (string)de.Key )
					{
						// A suspended channel with a resume request goes back only while under
						// MAX_ALLOW_DOWNLOAD_THREAD or when it is already in DownloadHash, and
						// only a non-null Thread is put back. KeyCheck is set to its GUID, so a
						// new thread is started only on a tick where no thread finished and
						// nothing was resumed.
						if ( DownloadHash.Count < MAX_ALLOW_DOWNLOAD_THREAD || DownloadHash.ContainsKey(inf.CHGUID) )
						{
							Type stype = typeof(Thread);
							//Thread Flag Reset
							if ( DownloadThreadStatus.Count > 0 && DownloadThreadStatus.ContainsKey(inf.CHGUID) )
							{
								DownloadThreadStatus[inf.CHGUID] = ThreadStatus.Normal;
							}
							if ( de.Value != null && stype.IsInstanceOfType(de.Value) && ((Thread)de.Value).ThreadState == System.Threading.ThreadState.Stopped )
								Console.WriteLine("SomeProblem With Thread");

							if ( de.Value != null && stype.IsInstanceOfType(de.Value) && !DownloadHash.ContainsKey(de.Key) ) 
							{
								DownloadHash.Add(de.Key, de.Value);
							}

							//加上index
							objectlist.Add(de.Key);

							KeyCheck = inf.CHGUID;
							break;
						}
					}
				}

				//Remove Process Finish Downloading Item
				if ( KeyCheck != null && ResumeDownloadList.SearchIndexbyChannelGUID((string)KeyCheck) != -1 )
				{
					ResumeDownloadList.RemoveAt(ResumeDownloadList.SearchIndexbyChannelGUID((string)KeyCheck));
				}
			}

			//Remove
			foreach (object ob in objectlist)
			{
				SuspendDownloadList.Remove(ob);
			}

			objectlist.Clear();

			//啟動下一個Download Thread，需確保
			//1.Thread數必需小於 MAX_ALLOW_DOWNLOAD_THREAD
			//2.啟動的Thread不能與正在進行的內容相同，同一種Downloader不同時執行
			//3.起始要考慮DownloadList不再是空的
			if ( DownloadList.Count - DownloadHash.Count > 0 && DownloadHash.Count < MAX_ALLOW_DOWNLOAD_THREAD )
			{
				//決定啟動的Thread
				ICollection Key = DownloadHash.Keys;

				ChannelInfo BroadCast = null;
				// The candidate is the first queued channel that is neither suspended nor running.
				for ( int j = 0 ; j < DownloadList.Count; j++ )
				{
					if ( !SuspendDownloadList.ContainsKey(DownloadList[j].CHGUID) && !DownloadHash.ContainsKey(DownloadList[j].CHGUID) )
					{
						BroadCast = DownloadList[j];
						break;
					}
				}

				foreach (string guid in Key)
				{
					if ( DownloadList.SearchIndexbyChannelGUID(guid) != -1 )
					{
						ChannelInfo running = DownloadList[DownloadList.SearchIndexbyChannelGUID(guid)];
						// Waits when a running channel has the same Resource, has not yet counted
						// a downloaded photo, and the candidate is the only channel still waiting;
						// for example, 2 queued with 1 running.
						if ( BroadCast != null && BroadCast.Resource == running.Resource && running.DownloadCurrentPhoto <= 0 && DownloadList.Count == DownloadHash.Count + 1 )
						{
							if ( !DownloadTimer.Enabled )
								DownloadTimer.Start();
							return;
						}
					}
				}

				for ( int k = 0 ; k < DownloadList.Count; k++ )
				{
					if ( !SuspendDownloadList.ContainsKey(DownloadList[k].CHGUID) && !DownloadHash.ContainsKey(DownloadList[k].CHGUID) )
					{
						BroadCast = DownloadList[k];
						break;
					}
				}

				if ( KeyCheck == null && BroadCast != null )
				{
					// The thread is a background STA thread named after the channel GUID, and it
					// is registered in DownloadHash before it starts.
					Thread t1 = new Thread(new ParameterizedThreadStart(DownloadThread));
					if ( !DownloadHash.ContainsKey(BroadCast.CHGUID) )
					{
						DownloadHash.Add(BroadCast.CHGUID, t1);
					}
					
					t1.IsBackground = true;
					t1.ApartmentState = ApartmentState.STA;
					t1.Name = BroadCast.CHGUID;

					if ( DownloadHash.Count == 0 )
					{
						PluginOcupy[DownloadPluginsFirst] = string.Empty;
						PluginOcupy[DownloadPluginsSecond] = string.Empty;
					}

					//2011/02/23 Don't count suspend thread
					foreach (DictionaryEntry dde in SuspendDownloadList )
					{
						if ( (string)dde.Key == (string)PluginOcupy[DownloadPluginsFirst] )
						{
							PluginOcupy[DownloadPluginsFirst] = string.Empty;
						}
						if ( (string)dde.Key == (string)PluginOcupy[DownloadPluginsSecond] )
						{
							PluginOcupy[DownloadPluginsSecond] = string.Empty;
						}
					}

					Hashtable hashch = new Hashtable();	
					//1.在未開始下載PluginOcupy[DownloadPluginsFirst] == string.Empty(情況下
					//2.且正在下載的Plugin不能和自已相同
					if ( (string)PluginOcupy[DownloadPluginsFirst] == string.Empty && (string)PluginOcupy[DownloadPluginsSecond] != BroadCast.CHGUID  )
					{
						hashch.Add(BroadCast.Clone(), DownloadPluginsFirst);
						PluginOcupy[DownloadPluginsFirst] = BroadCast.CHGUID;
						t1.Start(hashch);
					}
					else if ( (string)PluginOcupy[DownloadPluginsSecond] == string.Empty && (string)PluginOcupy[DownloadPluginsFirst] != BroadCast.CHGUID )
					{
						hashch.Add(BroadCast.Clone(), DownloadPluginsSecond);
						PluginOcupy[DownloadPluginsSecond] = BroadCast.CHGUID;
						t1.Start(hashch);
					}
				}

				if ( !DownloadTimer.Enabled )
					DownloadTimer.Start();
			}
			else
			{
				if ( !DownloadTimer.Enabled )
					DownloadTimer.Start();
			}
		}
		#endregion
	}
}
