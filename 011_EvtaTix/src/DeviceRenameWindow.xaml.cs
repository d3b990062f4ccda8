/*
 * A dialog that renames one device. It shows the current name with the text selected, so typing
 * replaces it. On OK, a changed name is written into the matching settings entry and into the
 * device object. Name, settings and device-review messages are then sent through DFTM. The name
 * captured at construction decides whether anything changed; cancelling or leaving the name
 * unchanged just closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{    
    public partial class deviceRenameWindow : Window
    {
        private DeviceInfo _deviceInfo;
        private GeneralSetting _setting;
        /// <summary>
        /// Name at construction time; OK compares the trimmed text against it.
        /// </summary>
        string _originalName = string.Empty;

        public deviceRenameWindow(DeviceInfo deviceInfo, GeneralSetting setting)
        {
            InitializeComponent();

            this._deviceInfo = deviceInfo;
            this._setting = setting;
            _originalName = deviceInfo.DeviceName;
            Loaded += new RoutedEventHandler(deviceRenameWindow_Loaded);
        }

        void deviceRenameWindow_Loaded(object sender, RoutedEventArgs e)
        {
            textTitle.Text = Properties.Resources.DevicePage_Button_Rename;
            textDeviceName.Text = _originalName;
            // Focus plus SelectAll means the first keystroke overwrites the old name.
            textDeviceName.Focus();
            textDeviceName.SelectAll();
        }
        private void OnBnOkClick(object sender, RoutedEventArgs e)
        {
            string newName = textDeviceName.Text.Trim();
            // Compare is case-sensitive, so "cam" to "Cam" counts as a change, while " Cam "
            // against "Cam" is equal after Trim and nothing is sent.
            if (string.Compare(_originalName, newName) != 0)
            {
                List<System.Collections.Hashtable> provence = this._setting.ProvenceID;
                for (int j = 0; j < provence.Count; j++)
                {
                    // Settings entries are matched by their "GUID" value against the device ID;
                    // the first match is updated and the loop stops.
                    if (provence[j]["GUID"].ToString() == this._deviceInfo.DeviceID)
                    {
                        provence[j]["Name"] = newName;                        
                        this._setting.ProvenceID = provence;
                        this._deviceInfo.DeviceName = newName;
                        evtaTixMain._isEditingDevice = false;
                        DFTM.Instance.SendMsg((int)MSG.UPDATEDEVICENAME, this._deviceInfo);
                        break;
                    }
                }
                //Save it
                DFTM.Instance.SendMsg((int)MSG.UPDATE_SETTING, this._setting);                
                DFTM.Instance.SendMsg((int)MSG.REVIEW_DEVICE, null);
            }
            this.Close();
        }
        private void OnBnCancelClick(object sender, RoutedEventArgs e)
        {            
            Close();
        }

        private void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DragMove();
        }

        private void textDeviceName_TextInput(object sender, System.Windows.RoutedEventArgs e)
        {
            // OK is enabled only while the trimmed text is non-empty, e.g. "   " disables it.
            if (textDeviceName.Text.Trim().Length == 0)
            {
                buttonOK.IsEnabled = false;
            }
            else
            {
                buttonOK.IsEnabled = true;
            }             
        }
    }
}
