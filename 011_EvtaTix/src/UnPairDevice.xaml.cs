/*
 * A window for unpairing a device chosen from a list, plus a converter that shows the last six
 * characters of a string in upper case. Unpairing needs a selection and a Yes confirmation. It
 * then sends an unpair message with the device GUID and a review message through DFTM, and tells
 * the main window held in Tag to delete the item. Finally it removes the entry from the list's own
 * collection and closes. Before the button is used, Tag must hold the evtaTixMain instance and
 * lvDeviceList must be bound to a CustomObservableCollection of listviewContent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using DigitalFrame.StructureDefine;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{
    /// <summary>
    /// UnPairDevice.xaml 的交互逻辑
    /// </summary>
    public partial class UnPairDevice : Window
    {
        public UnPairDevice()
        {
            InitializeComponent();
            this.textTitle.Text = "EyeStage  -- " + Properties.Resources.UnPairDeviceWindow_String_MessageBox_UnpairCaption;
            this.textTip.Text = string.Empty;
            
        }
        void Header_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DragMove();
        }
      
        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void OnUnpairlButtonClick(object sender, RoutedEventArgs e)
        {
            string messageinfo;
            // Without a selection a prompt is shown and nothing is sent.
            if (lvDeviceList.SelectedItem == null)
            {
                messageinfo = Properties.Resources.SearchDeviceWindow_String_MessageBox_Please_Select_Device;
                MessageBox.Show(messageinfo);
                return;
            }
            listviewContent item = lvDeviceList.SelectedItem as listviewContent; 
            string message = Properties.Resources.UnPairDeviceWindow_String_MessageBox_UnpairMessage + " " + item.DeviceName + " ?";
            string caption = Properties.Resources.UnPairDeviceWindow_String_MessageBox_UnpairCaption;
            MessageBoxResult result = MessageBox.Show(message, caption, MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                // The unpair message is skipped for an item without a GUID, but review, deletion
                // and list removal still run.
                if (item != null && item.DeviceGUID != null)
                {   
                    DFTM.Instance.SendMsg((int)MSG.UPDATEDEVICE_UNPAIR, item.DeviceGUID);
                }
                DFTM.Instance.SendMsg((int)MSG.REVIEW_DEVICE, null);
                
                // Only DeviceID is filled in before the object is passed to the main window's
                // DeleteDeviceItem.
                DeviceInfo deletedev = new DeviceInfo();
                deletedev.DeviceID = item.DeviceGUID;
                ((evtaTixMain)this.Tag).DeleteDeviceItem(deletedev, true);
                
                CustomObservableCollection<listviewContent> collect = lvDeviceList.ItemsSource as CustomObservableCollection<listviewContent>;
                // The first entry with the same GUID is removed and the loop stops at once, so
                // enumeration does not continue over the changed collection.
                foreach (listviewContent lv in collect)
                {
                    if (lv.DeviceGUID == item.DeviceGUID)
                    {
                        collect.Remove(lv);
                        break;
                    }
                }
                
                string info = Properties.Resources.UnPairDeviceWindow_String_MessageBox_UnpairSuccessful;
                MessageBox.Show(info);
                Close();
            }
        }
    }
    
    /// <summary>
    /// A one-way converter that upper-cases a string and keeps at most its last six characters.
    /// </summary>
    public class LastSixCharConverter:IValueConverter 
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string s = (string)value;
            string a = s.ToUpper();

            // Trimming happens only for strings longer than six, e.g. "ab12cd34" becomes
            // "AB12CD34" then "12CD34"; "abc" comes back as "ABC".
            if (a.Length-6 > 0)
            {
                a = a.Substring(a.Length - 6, 6);
            }
            
            return a;
          

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }

        #endregion
    }
}
