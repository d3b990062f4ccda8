/*
 * Timer handlers and UI-message handlers that push frames, heartbeats and settings replies out
 * through DFTM and SendMessage. AnimationTimer restarts SendPictureTimer on each tick while Client
 * is non-empty. SendPictureTimer then sends numbered snapshots until count reaches MAXFRAME. The
 * shared count field ties them together: StartAnimation and ChangeMessage zero it, and
 * OnSendPicture advances it. SendStaticPictureTimer and ShowInfoTimer stop themselves on their
 * first tick, so each start gives one action.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using DigitalFrame;
using DigitalFrame.MessageDefine;  
using DigitalFrame.StructureDefine;
using System.Windows.Threading;
using DigitalFrame.ImageModule;
using DigitalFrameTerminal;
using DeviceInfo = DigitalFrameTerminal.DeviceInfo;
using System.Windows;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using DigitalFrame.XMLModule;
using DigitalFrameServer;

namespace DigitalFrameServer
{
    public partial class DigitalFrameServer : Form
    {
        #region ----------定时器响应---------
        /// <summary>
        /// 发送下一帧
        /// </summary>
        private void OnSendPicture(object o, EventArgs e)
        {
            // Frames go out numbered 1 to MAXFRAME. With MAXFRAME = 3, ticks send 1, 2 and 3, and
            // the fourth tick resets count and stops the timer.
            if (count >= MAXFRAME)
            {
                count = 0;
                SendPictureTimer.Stop();
                return;
            }
            count++;
            // The size is read again on every tick, so each snapshot matches the current MaxSize.
            HWResolution = DFTM.MaxSize;

            //变换图片
            SendBitmap(ImageModule.Instance2.Snapshot(HWResolution.Width, HWResolution.Height), count);
        }

        /// <summary>
        /// Tells each photo program that has answered (ClientHandle) that the server is there.
        /// </summary>
        private void OnHeartbeat(object o, EventArgs e)
        {
            foreach (IntPtr client in ClientHandle.ToArray())
            {
                // This form's own handle goes as the message's wParam.
                SendMessage(client, WM_MSG_HEARTBEAT_REQ, this.Handle, IntPtr.Zero);
            }
        }

        /// <summary>
        /// 发送静态图片
        /// </summary>
        private void OnSendStaticPicture(object o, EventArgs e)
        {
            // Stopping first makes this timer fire only once per start.
            SendStaticPictureTimer.Stop();

            List<DeviceInfo> deviceinfos = new List<DeviceInfo>();
            deviceinfos.AddRange(DFTM.DeviceInfoList.ToArray());
            // With no devices listed, the tick does nothing.
            if (deviceinfos.Count > 0)
            {
                DFTM.SendBitmap();
            }
        }
        #endregion

        /// <summary>
        /// 将图片发到框架
        /// </summary>
        private void SendBitmap(Bitmap bmp, int count)
        {
            DFTM.SendBitmap(bmp, count);
        }

        private void OnAnimation(object o, EventArgs e)
        {
            // With no clients, both timers stop and count returns to 0, so animation stays off
            // until StartAnimation runs again.
            if (Client.Count == 0)
            {
                count = 0;
                SendPictureTimer.Stop();
                AnimationTimer.Stop();
                return;
            }
            // Restarting does not reset count, so an unfinished sequence carries on from its
            // current frame.
            SendPictureTimer.Stop();
            SendPictureTimer.Start();
        }

        #region -----响应UI消息-------
        /// <summary>
        /// 开启动画
        /// </summary>
        private void StartAnimation()
        {
            if (!ShowInfoStatus.Instance.IS_SHOW_NONE(this.ShowMode))
            {
                ChangeMessage();
                AnimationTimer.Stop();
                AnimationTimer.Start();
            }
            else
            {
                // Only the animation timer stops here, and a running SendPictureTimer keeps going.
                AnimationTimer.Stop();
            }
        }

        /// <summary>
        /// 改变图片状态
        /// </summary>
        private void ChangeMessage()
        {
            SendPictureTimer.Stop();    //先停止发送定时器
            // Resetting between stop and start makes the next tick send frame 1.
            count = 0;
            SendPictureTimer.Start();   //启动定时器
        }

        /// <summary>
        /// 图片显示时间到
        /// </summary>
        private void OnShowInfoTimedEvent(object s, EventArgs e)
        {
            ShowInfoTimer.Stop();
            changepic((int)DataConstant.ShowInfoStatusData.NORMAL, " ");
        }

        #endregion

        #region ---处理UI消息---
        private void getshowdatesetting(object o)
        {
            // The argument must be a string, or the cast throws.
            string province = (string)o;
            int showdate = 0;
           DFTM.GetProvenceShowDateInformation(province, ref showdate);
            Hashtable table = new Hashtable();
            //返回获取的配置文件
            table.Add(Key.ShowDateInformation, showdate.ToString());

            // The reply always reports success and echoes the province.
            this.SendMsgExToDFTM((int)Messages.getShowDateSetting, table, (int)Result.success, (int)MessageType.province, province, null);
        }

        #endregion
       
    }
}
