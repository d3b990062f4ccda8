/*
 * Runs one device's synchronization on a worker thread. The device id passed as the thread
 * argument selects the requested channels and the channels already on the card from shared
 * per-device tables, and each requested channel is sorted into one to delete or one to upload.
 * Deletions run first, and each one waits until another thread records the finished channel id.
 * Uploads then create the channel, each album, and for each photo a description followed by the
 * image, calling each DFTM step up to three times. Between steps the thread reads a per-device
 * status table that other code sets to pause (the thread suspends itself) or cancel, and a missing
 * entry also ends the run. Progress and errors go out through SendMsgExToDFTM, completion is
 * posted to the DFTM server window, and two helpers parse device file listings and convert device
 * info.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Windows;
using System.Text.RegularExpressions;
using System.Threading;

using DigitalFrame.XMLModule;
using DigitalFrame.MessageDefine;
using DigitalFrame.StructureDefine;

namespace DigitalFrameServer
{
	public partial class DigitalFrameServer : Form
	{
		#region 定義委派
		private delegate void ParamUIAction(object o);
		#endregion

		/// <summary>
		/// Marked [Flags] so the values can be combined with bitwise OR; SMTO_NORMAL is 0, the
		/// empty combination.
		/// </summary>
		[Flags]
		private enum SendMessageTimeoutFlags : uint
		{
			SMTO_NORMAL = 0x0,
			SMTO_BLOCK = 0x1,
			SMTO_ABORTIFHUNG = 0x2,
			SMTO_NOTIMEOUTIFNOTHUNG = 0x8
		}

		#region 啟動SyncThread(),將檔案及文件製作到裝置上

		// 同步結束時通知主視窗的訊息
		private const int WM_SYNC_PLAY_END = 32816;

		/// <summary>
		/// The thread argument must be the device id string, because the cast throws on any other
		/// type; every shared table below is keyed by that id.
		/// </summary>
		private void SyncThread(Object o)
		{
			// Holds the last DFTM return code, which each retry loop leaves behind for the checks
			// that follow it.
			int result = 0;
			// Set to true only in the delete loop, when any deleted channel has IsSyncAll. It then
			// suppresses per-channel refreshes during deletion and skips SendSyncResult and the
			// final window message at the end, and with no deletions it stays false.
			bool isSyncAll = false;
			// One XML builder is reused for channel, album and photo text; each step sets its file
			// name, list and flags again before building, so the string read back belongs to that
			// step.
			DFXMLModule DXM = new DFXMLModule();

			string DeviceId = (string)o;
			// 要做同步的資料
			SimplifyChannelInfoCollection newChannelInfo = (SimplifyChannelInfoCollection)m_deviceid_syncchannels[DeviceId];
			// With no requested channels both loops do nothing and the thread goes straight to the
			// final SendSyncResult step.
			if (newChannelInfo == null)
			{
				newChannelInfo = new SimplifyChannelInfoCollection();
			}

			SimplifyChannelInfoCollection LocalList = (SimplifyChannelInfoCollection)m_deviceid_cardchannellist[DeviceId];
			// With no recorded card channels nothing can match, so every requested channel with
			// IsSyncToDevice set is queued for upload and nothing is deleted.
			if (LocalList == null)
			{
				LocalList = new SimplifyChannelInfoCollection();
			}

			// 設為做同步中
			DFTM.SetSyncStatus(DeviceId, true);

			// 準備要刪除的頻道資訊
			SimplifyChannelInfoCollection deleteChannelInfo = new SimplifyChannelInfoCollection();
			// 準備不用刪除且下傳的頻道資訊
			SimplifyChannelInfoCollection dontDeleteChannelInfo = new SimplifyChannelInfoCollection();

			// 把本機頻道分類
			foreach (SimplifyChannelInfo nfs in newChannelInfo)
			{
				// Channels match by CHGUID. Example: card holds A and B; request A(sync), B(no
				// sync), C(sync), D(no sync) gives upload A and C, delete B, and D is dropped
				// because it is neither on the card nor marked for sync.
				bool Isfind = false;
				foreach (SimplifyChannelInfo clf in LocalList)
				{
					if (clf.CHGUID == nfs.CHGUID)
					{
						Isfind = true;
						if (nfs.IsSyncToDevice)
						{
							dontDeleteChannelInfo.Add(nfs.Clone());
						}
						else
						{
							deleteChannelInfo.Add(nfs.Clone());
						}
						break;
					}
				}
				if (!Isfind && nfs.IsSyncToDevice)
				{
					dontDeleteChannelInfo.Add(nfs.Clone());
				}
			}

			// 刪除所有勾選要刪除的頻道
			foreach (SimplifyChannelInfo ic in deleteChannelInfo)
			{
				// 檢查執行緒狀態，如果是暫停，就會將執行緒暫停
				if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_PAUSE)
				{
					// The thread stops here until it is resumed elsewhere, then carries on with
					// the current channel without checking the status again.
					Thread.CurrentThread.Suspend();
				}
				// 檢查執行緒狀態，如果是取消，就會取消後面的同步動作
				else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_CANCEL)
				{
					// Cancel, or a removed status entry, ends the thread without any completion
					// message.
					return;
				}
				else if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(DeviceId))
				{
					return;
				}

				if (isSyncAll == false)
				{
					isSyncAll = ic.IsSyncAll;
				}
				// 要刪除的頻道資訊
				m_finish_delete_channel = string.Empty;
				m_deleting = false;
				// Up to three DeleteFolder calls, stopping at the first 0; m_deleting marks that
				// the device accepted the delete.
				for (int i = 0; i < 3; i++)
				{
					result = DFTM.DeleteFolder(DeviceId, ic.CHGUID, ic.CHGUID);
					if (result == 0)
					{
						m_deleting = true;
						break;
					}
				}

				// Only a final -1 ends the thread here; any other nonzero result still goes on to
				// wait for the finish notice.
				if (result == -1)
				{
					this.SendMsgExToDFTM.Invoke((int)Messages.SEND_MSG_PLAY_END_EX, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, DeviceId, null);
					return;
				}
				// 對疊代表{ DeviceId, ic }
				Hashtable table = new Hashtable();
				// The table maps this device id to the channel being deleted, which is the form
				// the status-screen refresh takes.
				table.Add(DeviceId, ic);

				if (!isSyncAll)
				{
					this.SendMsgExToDFTM.Invoke((int)Messages.MSG_REFRESH_STATUS_SCREEN, table, (int)MessageType.TO_SERVER, (int)MessageModule.TO_USER, null, null);
				}

				// 等待刪除完成的返回訊息
				while (m_finish_delete_channel.ToLower() != ic.CHGUID.ToLower())
				{
					Thread.Sleep(200);

					// 檢查執行緒狀態，如果是暫停，就會將執行緒暫停
					if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_PAUSE)
					{
						Thread.CurrentThread.Suspend();
					}

					// 檢查執行緒狀態，如果是取消
					else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_CANCEL)
					{
						DFTM.StopDeleteChannel(DeviceId);
					}

					else if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(DeviceId))
					{
						return;
					}
				}

				// 檢查執行緒狀態，如果是暫停，就會將執行緒暫停
				if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_PAUSE)
				{
					Thread.CurrentThread.Suspend();
				}
				// 檢查執行緒狀態，如果是取消，就會取消後面的同步動作
				else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_CANCEL)
				{
					return;
				}
				else if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(DeviceId))
				{
					return;
				}

				// Builds the channel list that remains after this delete: every LocalList entry
				// except this id, with only id, name and description set.
				List<XMLChannelInfo> lic = new List<XMLChannelInfo>();
				foreach (SimplifyChannelInfo tmpic in LocalList)
				{
					// 不新增同ID的頻道
					if (tmpic.CHGUID == ic.CHGUID)
					{
						continue;
					}
					// 新增Chanel資料
					XMLChannelInfo xmlic = new XMLChannelInfo();
					xmlic.id = tmpic.CHGUID;
					xmlic.name = tmpic.Name;
					xmlic.description = tmpic.Description;
					lic.Add(xmlic);
				}

				// 將Chanel物件轉成XML String
				DXM.ChannelFileName = "";
				DXM.ChannelInfoList = lic;
				DXM.IsCommand = false;
				DXM.IsResponse = false;
				DXM.SetChannelCollection();

				// 檢查執行緒狀態，如果是暫停，就會將執行緒暫停
				if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_PAUSE)
				{
					Thread.CurrentThread.Suspend();
				}
				// 檢查執行緒狀態，如果是取消，就會取消後面的同步動作
				else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_CANCEL)
				{
					return;
				}
				else if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(DeviceId))
				{
					return;
				}
			}

			// 開始下傳新增的頻道資料
			m_deleting = false;
			// A channel is uploaded only when its albums.xml exists and at least one album folder
			// holds a .jpg. With albums.xml but no .jpg only a refresh with zero progress is sent;
			// without albums.xml nothing is sent. No channel is created in either case.
			foreach (SimplifyChannelInfo ic in dontDeleteChannelInfo)
			{
				// 同步圖片數，即使不成功，也還是要跳下一張
				int currentPhotoCount = 0;

				// Becomes true as soon as one album folder that is listed and exists holds a .jpg;
				// the scan stops at the first such folder.
				bool hasPhotos = false;

				// 取得頻道XML路徑
				DXM.AlbumFileName = @generalsetting.DownloadPath + ic.CHGUID + @"\" + "albums.xml";

				// 空的物件
				List<XMLAlbumInfo> oldlistai = new List<XMLAlbumInfo>();

				FileInfo fi = new FileInfo(DXM.AlbumFileName);
				// XML 檔存在
				if (fi.Exists)
				{
					oldlistai = DXM.GetAlbumCollection();
					foreach (XMLAlbumInfo xmlai in oldlistai)
					{
						DirectoryInfo dir = new DirectoryInfo(@generalsetting.DownloadPath + ic.CHGUID + @"\" + xmlai.guid);
						// An album folder listed in albums.xml but missing on disk is skipped.
						if (!dir.Exists)
						{
							continue;
						}
						FileInfo[] photofiles = dir.GetFiles("*.jpg");
						if (photofiles.Length > 0)
						{
							hasPhotos = true;
							break;
						}
					}
					if (hasPhotos == false)
					{
						ic.DownloadCurrentPhoto = currentPhotoCount;
						// 對疊代表{ DeviceId, ic }
						Hashtable table = new Hashtable();
						// The table is new, so this guard always adds the single entry.
						if (table.Count == 0 || !table.ContainsKey(DeviceId))
						{
							table.Add(DeviceId, ic);
						}
						this.SendMsgExToDFTM.Invoke((int)Messages.MSG_REFRESH_STATUS_SCREEN, table, (int)MessageType.TO_SERVER, (int)MessageModule.TO_USER, null, null);

					}
					else
					{
						// 要傳送看新頻道資訊
						List<XMLChannelInfo> lic = new List<XMLChannelInfo>();
						// CreateChannel receives XML for this one channel, carrying id, name, mode
						// number, description and source.
						XMLChannelInfo xmlic = new XMLChannelInfo();
						xmlic.id = ic.CHGUID;
						xmlic.name = ic.Name;
						xmlic.modenumber = ic.ModeNumber;
						xmlic.description = ic.Description;
						xmlic.resource = ic.Source;
						lic.Add(xmlic);

						// 頻道XML
						DXM.ChannelFileName = "";
						DXM.ChannelInfoList = lic;
						DXM.IsCommand = false;
						DXM.IsResponse = false;
						DXM.SetChannelCollection();

						// 新增頻道
						for (int i = 0; i < 3; i++)
						{
							result = DFTM.CreateChannel(DeviceId, DXM.ChannelString);
							// MSG_OK is taken as success and ends the retries, as do the three
							// error codes. Any other code is tried again, up to three calls, and
							// the last result is kept.
							if (result == ErrorMsg.MSG_OK || result == ErrorMsg.MSG_SYNC_DISK_FULL || result == ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR || result == ErrorMsg.MSG_SYNC_DISK_READONLY)
							{
								break;
							}
						}

						// MSG_FALSE ends the whole sync without SyncAction. The two HGlobal strings
						// passed to PostMessage are not freed in this method.
						if (result == ErrorMsg.MSG_FALSE)
						{
							this.SendMsgExToDFTM.Invoke((int)Messages.SEND_MSG_PLAY_END_EX, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, DeviceId, null);
							PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
							return;
						}

						// 建立頻道失敗
						else if (result == ErrorMsg.MSG_SYNC_DISK_FULL || result == ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR || result == ErrorMsg.MSG_SYNC_DISK_READONLY)
						{
							// On a card whose CardInuse is "favor", MSG_SYNC_DISK_READONLY is reported
							// as MSG_SYNC_DISK_INTERNAL_ERROR. For channel creation, unlike the album
							// and photo steps, a remaining MSG_SYNC_DISK_READONLY is not turned into
							// MSG_SYNC_DISK_FIRMWARE_READONLY.
							if (this.m_deviceid_deviceinfo != null && this.m_deviceid_deviceinfo.Count > 0 && this.m_deviceid_deviceinfo.ContainsKey(DeviceId) && (this.m_deviceid_deviceinfo[DeviceId] as DigitalFrame.StructureDefine.DeviceInfo).CardInuse != null && (this.m_deviceid_deviceinfo[DeviceId] as DigitalFrame.StructureDefine.DeviceInfo).CardInuse == "favor" && result == ErrorMsg.MSG_SYNC_DISK_READONLY)
							{
								result = ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
							}
							// send message 給client,show 錯誤訊息.
							Hashtable table = new Hashtable();
							table.Add(DeviceId, result);
							// The error message carries a table mapping the device id to the
							// mapped code; SyncAction then marks the sync done before the window
							// message is posted.
							this.SendMsgExToDFTM.Invoke((int)Messages.MSG_PLAY_CHANNEL_ERROR, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, table, null);

							// send SYNCSTATUS_DONE
							DFTM.SyncAction(DeviceId, (int)SyncStatus.SYNCSTATUS_DONE);


							PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
							return;
						}
						// 檢查執行緒狀態，如果是暫停，就會將執行緒暫停
						else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_PAUSE)
						{
							Thread.CurrentThread.Suspend();
						}
						// 檢查執行緒狀態，如果是取消，就會取消後面的同步動作
						else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_CANCEL)
						{
							return;
						}
						else if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(DeviceId))
						{
							return;
						}

						// 取得相簿資訊
						DXM.AlbumFileName = @generalsetting.DownloadPath + ic.CHGUID + @"\" + "albums.xml";

						// 空的物件
						List<XMLAlbumInfo> listai = new List<XMLAlbumInfo>();

						FileInfo fi1 = new FileInfo(DXM.AlbumFileName);
						// XML 檔存在
						if (fi1.Exists)
						{
							listai = DXM.GetAlbumCollection();
						}

						// 相簿數量大於0，才更新相簿
						int totalCount = 0;
						// TotalDownloadPhoto counts every entry in every album's photos.xml,
						// including photos later skipped for path length or a missing image.
						foreach (XMLAlbumInfo xmlai in listai)
						{
							DXM.PhotoFileName = generalsetting.DownloadPath + ic.CHGUID + @"\" + xmlai.guid + @"\" + "photos.xml";
							DXM.PhotoString = "";
							List<XMLPhotoInfo> listpi = DXM.GetPhotoCollection();
							totalCount = totalCount + listpi.Count;
						}
						ic.TotalDownloadPhoto = totalCount;
						foreach (XMLAlbumInfo xmlai in listai)
						{
							AlbumInfo ai = new AlbumInfo();
							// CurrentAlbumId and DownloadCurrentPhoto are placed on ic so each
							// progress refresh shows the album in progress and the running photo
							// count.
							ic.CurrentAlbumId = xmlai.guid;
							ic.DownloadCurrentPhoto = currentPhotoCount;
							ai.AlbumGUID = xmlai.guid;
							ai.Id = xmlai.id;
							// The album's id is overwritten with its guid before serialising, so
							// the album XML sent to the device uses the guid as id; ai.Id keeps
							// the value read from the file.
							xmlai.id = xmlai.guid;

							// 同步相簿數
							int currentAlbumCount = 0;

							List<XMLAlbumInfo> lai = new List<XMLAlbumInfo>();
							lai.Add(xmlai);
							DXM.AlbumFileName = "";
							DXM.AlbumInfoList = lai;
							DXM.IsCommand = false;
							DXM.IsResponse = false;
							DXM.SetAlbumCollection();



							// 新增相簿
							for (int i = 0; i < 3; i++)
							{
								// The album XML built from this single album goes under the
								// channel's guid on the device.
								result = DFTM.CreateAlbum(DeviceId, ic.CHGUID, DXM.AlbumString);
								if (result == ErrorMsg.MSG_OK || result == ErrorMsg.MSG_SYNC_DISK_FULL || result == ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR || result == ErrorMsg.MSG_SYNC_DISK_READONLY)
								{
									break;
								}
							}

							if (result == ErrorMsg.MSG_FALSE)
							{
								this.SendMsgExToDFTM.Invoke((int)Messages.SEND_MSG_PLAY_END_EX, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, DeviceId, null);
								PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
								return;
							}

							// 建立Album失敗
							else if (result == ErrorMsg.MSG_SYNC_DISK_FULL || result == ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR || result == ErrorMsg.MSG_SYNC_DISK_READONLY)
							{
								if (this.m_deviceid_deviceinfo != null && this.m_deviceid_deviceinfo.Count > 0 && this.m_deviceid_deviceinfo.ContainsKey(DeviceId) && (this.m_deviceid_deviceinfo[DeviceId] as DigitalFrame.StructureDefine.DeviceInfo).CardInuse != null && (this.m_deviceid_deviceinfo[DeviceId] as DigitalFrame.StructureDefine.DeviceInfo).CardInuse == "favor" && result == ErrorMsg.MSG_SYNC_DISK_READONLY)
								{
									result = ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
								}
								// After the favor mapping, any remaining read-only result becomes
								// MSG_SYNC_DISK_FIRMWARE_READONLY; disk-full and internal-error
								// codes pass through unchanged.
								if (result == ErrorMsg.MSG_SYNC_DISK_READONLY)
								{
									result = ErrorMsg.MSG_SYNC_DISK_FIRMWARE_READONLY;
								}

								// send message 給client,show 錯誤訊息.
								Hashtable table = new Hashtable();
								table.Add(DeviceId, result);

								this.SendMsgExToDFTM.Invoke((int)Messages.MSG_PLAY_CHANNEL_ERROR, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, table, null);

								// send SYNCSTATUS_DONE
								DFTM.SyncAction(DeviceId, (int)SyncStatus.SYNCSTATUS_DONE);


								PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
								return;
							}
							// 檢查執行緒狀態，如果是暫停，就會將執行緒暫停
							else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_PAUSE)
							{
								Thread.CurrentThread.Suspend();
							}
							// 檢查執行緒狀態，如果是取消，就會取消後面的同步動作
							else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_CANCEL)
							{
								return;
							}
							else if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(DeviceId))
							{
								return;
							}
							// 取得Photo資訊(相片縮網圖部分)
							DXM.PhotoFileName = generalsetting.DownloadPath + ic.CHGUID + @"\" + xmlai.guid + @"\" + "photos.xml";
							DXM.PhotoString = "";
							List<XMLPhotoInfo> listpi = DXM.GetPhotoCollection();
							foreach (XMLPhotoInfo xmlpi in listpi)
							{
								// 取得 Photo xml info
								// Photo 列表 Clear
								List<XMLPhotoInfo> newlistpi = new List<XMLPhotoInfo>();
								newlistpi.Add(xmlpi);

								// 新增 Photo Object 列表
								DXM.PhotoFileName = "";
								DXM.PhotoInfoList = newlistpi;
								DXM.IsCommand = false;
								DXM.IsResponse = false;
								DXM.SetPhotoCollection();

								// 要傳送看新Photo XML
								// 對長度進行檢查
								if (generalsetting.DownloadPath.Length + 36 + 2 + 36 + xmlpi.id.Length + 4 >= 256)
								{
									continue;
								}
								// The local image is the photo id plus .jpg inside the channel and
								// album folders; the device paths below reuse the same relative
								// layout.
								FileInfo thumbfi = new FileInfo(generalsetting.DownloadPath + ic.CHGUID + @"\" + xmlai.guid + @"\" + xmlpi.id + ".jpg");

								// 圖檔存在，且不為0byte，才會傳送
								if (!thumbfi.Exists || thumbfi.Length == 0)
								{
									// A missing or zero-byte image still counts as processed, so
									// the progress count moves on, but neither a description nor
									// an image is created.
									currentPhotoCount = currentPhotoCount + 1;
									ic.DownloadCurrentPhoto = currentPhotoCount;
									// 對疊代表{ DeviceId, ic }
									Hashtable table = new Hashtable();
									if (!table.ContainsKey(DeviceId))
									{
										table.Add(DeviceId, ic);
									}
									this.SendMsgExToDFTM.Invoke((int)Messages.MSG_REFRESH_STATUS_SCREEN, table, (int)MessageType.TO_SERVER, (int)MessageModule.TO_USER, null, null);
									continue;
								}
								// 對疊代表{DeviceId, PhotoString}
								for (int i = 0; i < 3; i++)
								{
									// The description goes to a .INI path next to the photo on the
									// device and is written before the image itself.
									result = DFTM.CreatePhotoDescription(DeviceId, ic.CHGUID + @"\" + xmlai.guid + @"\" + xmlpi.id + @".INI", DXM.PhotoString);
									if (result == ErrorMsg.MSG_OK || result == ErrorMsg.MSG_SYNC_DISK_FULL || result == ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR || result == ErrorMsg.MSG_SYNC_DISK_READONLY)
									{
										break;
									}
								}

								if (result == ErrorMsg.MSG_FALSE)
								{
									this.SendMsgExToDFTM.Invoke((int)Messages.SEND_MSG_PLAY_END_EX, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, DeviceId, null);
									PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
									return;
								}
								// 建立Photo描述失敗
								else if (result == ErrorMsg.MSG_SYNC_DISK_FULL || result == ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR || result == ErrorMsg.MSG_SYNC_DISK_READONLY)
								{
									if (this.m_deviceid_deviceinfo != null && this.m_deviceid_deviceinfo.Count > 0 && this.m_deviceid_deviceinfo.ContainsKey(DeviceId) && (this.m_deviceid_deviceinfo[DeviceId] as DigitalFrame.StructureDefine.DeviceInfo).CardInuse != null && (this.m_deviceid_deviceinfo[DeviceId] as DigitalFrame.StructureDefine.DeviceInfo).CardInuse == "favor" && result == ErrorMsg.MSG_SYNC_DISK_READONLY)
									{
										result = ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
									}
									if (result == ErrorMsg.MSG_SYNC_DISK_READONLY)
									{
										result = ErrorMsg.MSG_SYNC_DISK_FIRMWARE_READONLY;
									}

									// send message 給client,show 錯誤訊息.
									Hashtable table = new Hashtable();
									table.Add(DeviceId, result);
									this.SendMsgExToDFTM.Invoke((int)Messages.MSG_PLAY_CHANNEL_ERROR, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, table, null);

									// send SYNCSTATUS_DONE
									DFTM.SyncAction(DeviceId, (int)SyncStatus.SYNCSTATUS_DONE);


									PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
									return;
								}
								// The image is uploaded from the local full path to the same
								// relative path on the device, with the same retry and error
								// mapping as the description.
								for (int i = 0; i < 3; i++)
								{
									result = DFTM.CreatePhoto(DeviceId, ic.CHGUID + @"\" + xmlai.guid + @"\" + xmlpi.id + @".jpg", thumbfi.FullName);
									if (result == ErrorMsg.MSG_OK || result == ErrorMsg.MSG_SYNC_DISK_FULL || result == ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR || result == ErrorMsg.MSG_SYNC_DISK_READONLY)
									{
										break;
									}
								}

								if (result == ErrorMsg.MSG_FALSE)
								{
									this.SendMsgExToDFTM.Invoke((int)Messages.SEND_MSG_PLAY_END_EX, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, DeviceId, null);
									PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
									return;
								}
								else if (result == ErrorMsg.MSG_SYNC_DISK_FULL || result == ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR || result == ErrorMsg.MSG_SYNC_DISK_READONLY)
								{
									if (this.m_deviceid_deviceinfo != null && this.m_deviceid_deviceinfo.Count > 0 && this.m_deviceid_deviceinfo.ContainsKey(DeviceId) && (this.m_deviceid_deviceinfo[DeviceId] as DigitalFrame.StructureDefine.DeviceInfo).CardInuse != null && (this.m_deviceid_deviceinfo[DeviceId] as DigitalFrame.StructureDefine.DeviceInfo).CardInuse == "favor" && result == ErrorMsg.MSG_SYNC_DISK_READONLY)
									{
										result = ErrorMsg.MSG_SYNC_DISK_INTERNAL_ERROR;
									}
									if (result == ErrorMsg.MSG_SYNC_DISK_READONLY)
									{
										result = ErrorMsg.MSG_SYNC_DISK_FIRMWARE_READONLY;
									}

									// send message 給client,show 錯誤訊息.
									Hashtable table = new Hashtable();
									table.Add(DeviceId, result);

									this.SendMsgExToDFTM.Invoke((int)Messages.MSG_PLAY_CHANNEL_ERROR, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, table, null);

									// send SYNCSTATUS_DONE
									DFTM.SyncAction(DeviceId, (int)SyncStatus.SYNCSTATUS_DONE);


									PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
									return;
								}

								// Both counters advance only after CreatePhoto ends with a result
								// other than MSG_FALSE or a disk error; ai.CurrentDownloadCount
								// counts the photos sent in this album.
								currentPhotoCount = currentPhotoCount + 1;

								currentAlbumCount = currentAlbumCount + 1;
								ai.CurrentDownloadCount = currentAlbumCount;
								ic.DownloadCurrentPhoto = currentPhotoCount;
								// 對疊代表{ DeviceId, ic }
								Hashtable table1 = new Hashtable();
								if (table1.Count == 0 || !table1.ContainsKey(DeviceId))
								{
									table1.Add(DeviceId, ic);
								}
								this.SendMsgExToDFTM.Invoke((int)Messages.MSG_REFRESH_STATUS_SCREEN, table1, (int)MessageType.TO_SERVER, (int)MessageModule.TO_USER, null, null);

								// 檢查執行緒狀態，如果是暫停，就會將執行緒暫停
								if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_PAUSE)
								{
									Thread.CurrentThread.Suspend();
								}
								// 檢查執行緒狀態，如果是取消，就會取消後面的同步動作
								else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_CANCEL)
								{
									return;
								}
								else if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(DeviceId))
								{
									return;
								}
							}
						}
						// 檢查執行緒狀態，如果是暫停，就會將執行緒暫停
						if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_PAUSE)
						{
							Thread.CurrentThread.Suspend();
						}
						// 檢查執行緒狀態，如果是取消，就會取消後面的同步動作
						else if (m_deviceid_threadstatus.Count > 0 && m_deviceid_threadstatus.ContainsKey(DeviceId) && (int)m_deviceid_threadstatus[DeviceId] == SyncThreadStatus.Thread_CANCEL)
						{
							return;
						}
						else if (m_deviceid_threadstatus.Count == 0 || !m_deviceid_threadstatus.ContainsKey(DeviceId))
						{
							return;
						}
					}
				}
			}

			// 更新xml檔成功要送action 給client.
			if (isSyncAll == false)
			{
				// With no sync-all deletion, the device is told the result (1) up to three times;
				// a final -1 ends the thread before the shared tables are cleared.
				for (int i = 0; i < 3; i++)
				{
					result = DFTM.SendSyncResult(DeviceId, 1);
					if (result == 0)
					{
						break;
					}
				}

				if (result == -1)
				{
					this.SendMsgExToDFTM.Invoke((int)Messages.SEND_MSG_PLAY_END_EX, null, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, DeviceId, null);
					return;
				}

				// Removing the device's entries from the requested-channel, status and thread
				// tables makes later status checks for this device find no entry.
				m_deviceid_syncchannels.Remove(DeviceId);

				m_deviceid_threadstatus.Remove(DeviceId);
				m_deviceid_thread.Remove(DeviceId);

				// 回應DFTM移除DFTM內同步的cache list
				this.SendMsgExToDFTM.Invoke((int)Messages.MSG_FINISH_SYNC_DEVICE, DeviceId, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, DeviceId, null);
				// The sync-all branch below sends the finish message but does not post
				// WM_SYNC_PLAY_END.
				PostMessage(DFTM.ServerHandle, WM_SYNC_PLAY_END, Marshal.StringToHGlobalAuto(DeviceId), Marshal.StringToHGlobalAuto(""));
			}
			else
			{
				m_deviceid_syncchannels.Remove(DeviceId);

				m_deviceid_threadstatus.Remove(DeviceId);
				m_deviceid_thread.Remove(DeviceId);
				this.SendMsgExToDFTM.Invoke((int)Messages.MSG_FINISH_SYNC_DEVICE, DeviceId, (int)MessageType.TO_SERVER, (int)MessageModule.MTM, DeviceId, null);
			}
		}


		#endregion

		#region 其他不用動的程式碼

		// 從裝置回傳的檔案列表整理出 頻道\相簿\相片 的編號
		private List<channellevel> GetDevicePhotoId(string channelid, string albumid, string text)
		{
			channelid = channelid.ToUpper();
			albumid = albumid.ToUpper();

			// Each match is a run of characters starting at '/' up to the first following space.
			// For example, "/A/B/C.jpg 123 " yields "/A/B/C.jpg"; a path with no space after it,
			// or the part of a path after a space, is not captured.
			Regex regex = new Regex("(/.*?) +");
			MatchCollection matches = regex.Matches(text);
			List<channellevel> channels = new List<channellevel>();
			List<string> channelids = new List<string>();

			foreach (Match match in matches)
			{
				try
				{
					// A path that FileInfo rejects throws, and the catch below logs it and moves
					// on to the next match.
					FileInfo photofile = new FileInfo(match.Groups[1].Value.Trim());
					// 只處理 頻道\相簿\*.jpg 的檔案
					if (photofile.Directory.Parent == null || photofile.Directory.Parent.Name == photofile.Directory.Root.Name || photofile.Extension.ToLower() != ".jpg")
					{
						continue;
					}

					string chid = photofile.Directory.Parent.Name;
					string alid = photofile.Directory.Name;
					// The photo id is the file name with its extension text removed, e.g. "P1.jpg"
					// gives "P1".
					string photoid = photofile.Name.Replace(photofile.Extension, "");

					// channelids runs parallel to channels, and ls_albumid runs parallel to
					// albumlist, so an index found in one list names the entry in the other. These
					// lookups are case-sensitive.
					int chindex = channelids.IndexOf(chid);
					if (chindex < 0)
					{
						// 新的頻道
						channellevel cl = new channellevel();
						cl.channelid = chid;
						cl.ls_albumid.Add(alid);
						albumlevel al = new albumlevel();
						al.albumid = alid;
						al.photoid.Add(photoid);
						channelids.Add(chid);
						cl.albumlist.Add(al);
						channels.Add(cl);
						continue;
					}

					channellevel channel = channels[chindex];
					int alindex = channel.ls_albumid.IndexOf(alid);
					if (alindex < 0)
					{
						// 新的相簿
						albumlevel al = new albumlevel();
						al.photoid.Add(photoid);
						al.albumid = alid;
						channel.ls_albumid.Add(alid);
						channel.albumlist.Add(al);
					}
					else if (!channel.albumlist[alindex].photoid.Contains(photoid))
					{
						// A photo id already listed for the album is not added again, so repeated
						// lines in the listing give one entry.
						channel.albumlist[alindex].photoid.Add(photoid);
					}
				}
				catch (Exception exp)
				{
					// A failing entry is written to the console and the scan continues with the
					// next match.
					Console.WriteLine("Error:" + exp.Message);
				}
			}
			return channels;
		}

		/// <summary>
		/// Copies the listed fields one by one, turning Angle into a string and Guid into DeviceID;
		/// CardInuse, which SyncThread reads, is not set by this copy.
		/// </summary>
		private DigitalFrame.StructureDefine.DeviceInfo DFTMStructConvertToDigitalFrameStructureDefine(DigitalFrameTerminal.DeviceInfo di)
		{
			DigitalFrame.StructureDefine.DeviceInfo info = new DigitalFrame.StructureDefine.DeviceInfo();
			info.DeviceName = di.DeviceName;
			info.DeviceType = di.DeviceType;
			info.IPAddress = di.IPAddress;
			info.IsTransmit = di.IsTransmit;
			info.IsFound = di.IsFound;
			info.IsConnect = di.IsConnect;
			info.Angle = di.Angle.ToString();
			info.Resolution = di.Resolution;
			info.DeviceID = di.Guid;
			info.FirmwareVersion = di.FirmwareVersion;
			return info;
		}
		#endregion
	}
}
