/*
 * Provides the settings window for a Flickr photo channel: it loads an existing channel into radio
 * buttons and text boxes, and on Done builds a channel from them and hands it back. The host and
 * plugin properties must be set before Done is pressed, and setChannel is called first only when
 * an existing channel is being edited. bnDone_Click fills a ChannelInfo, checks it through the
 * plugin's CheckValid, and passes it to the host's SetChannelData. The file also holds helpers
 * that turn a string list or Hashtable into URL-encoded "key=value&" text and parse it back.
 */
namespace FlickrPlugin {
    using DigitalFrame.PluginInterface;
    using DigitalFrame.StructureDefine;
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    
    
    /// <summary>
    /// Window1.xaml 的互動邏輯
    /// </summary>
    public partial class Window1 : System.Windows.Window {
        /// <summary>
        /// Host that receives the finished channel through SetChannelData in bnDone_Click, so it
        /// must be set before Done is pressed.
        /// </summary>
        private DFPluginHost myHost;

        ///<summary>
        ///DFPluginHost物件的設定(get-set)方法
        ///</summary>
        ///<value>DFPluginHost 確認頻道資料的插入</value>
        ///<remarks>
        ///The m_host method is the setting property of a DFPluginHost.
        ///</remarks>
        ///<seealso cref="DigitalFrame.PluginInterface.DFPluginHost"/>
        public DFPluginHost m_host {
            get {
                return this.myHost;
            }
            set {
                this.myHost = value;
            }
        }
        /// <summary>
        /// Plugin passed back to the host; bnDone_Click casts it to PlugIn to call GetUserId and
        /// CheckValid, so it must hold a PlugIn instance.
        /// </summary>
        private DFPlugin myPlugin;
        
        ///<summary>
        ///DFPlugin物件的設定(get-set)方法
        ///</summary>
        ///<value>DFPlugin 設定目前PlugIn的資料</value>
        ///<remarks>
        ///The m_plugin method is the setting property of a DFPlugin.
        ///</remarks>
        ///<seealso cref="DigitalFrame.PluginInterface.DFPlugin"/>
        public DFPlugin m_plugin {
            get {
                return this.myPlugin;
            }
            set {
                this.myPlugin = value;
            }
        }
        
        // my channel
        /// <summary>
        /// ChannelInfo物件
        /// </summary>
        private ChannelInfo myCh;

        ///<summary>
        ///當使用者點選設定頻道時，顯示此設定頻道的Window UI介面
        ///</summary>
        ///<remarks>
        ///The setChannel is to show the Window UI desing of channel setting when user click the setting menu
        ///</remarks>
        public void setChannel(ChannelInfo ch) {
            this.myCh = ch;
            // 設定視窗初始值
            channelName.Text = myCh.Name;
            // An AlbumMode outside these three cases leaves every album radio button as the XAML
            // set it.
            switch (myCh.AlbumMode) {
                case ALBUMMODE.MYALBUM:
                    rbMyAlbum.IsChecked = true;
                    userAccount.Text = myCh.Account;
                    userPassword.Password = myCh.Password;
                    break;
                case ALBUMMODE.GENERALACCOUNT:
                    rbGeneralAccount.IsChecked = true;
                    generalAccount.Text = myCh.Account;
                    break;
                case ALBUMMODE.ALBUMCLASS:                    
                    rbSearch.IsChecked = true;
                    // Only a SEARCH channel restores its keyword; other extension classes
                    // leave the keyword box empty.
                    if (myCh.AlbumClass == ALBUMCLASS.SEARCH) {
                        rbSearch.IsChecked = true;
                        keyword.Text = myCh.Keyword;
                    }
                    break;
            }

            // Only RANDOM and SEQUENCE select a button; any other play style leaves both as they
            // were.
            switch (myCh.PlayStyle) {
                case PLAYSTYLE.RANDOM:
                    rbRandom.IsChecked = true;
                    break;
                case PLAYSTYLE.SEQUENCE:
                    rbSequence.IsChecked = true;
                    break;
            }
            
        }

        ///<summary>
        ///在設定視窗按下確定按鈕時的事件
        ///</summary>
        ///<remarks>
        ///The bnDone_Click is the event that happen when the user click the Done button in setting window.
        ///</remarks>
        private void bnDone_Click(object sender, RoutedEventArgs e) {
            ChannelInfo returnData = null;
            Hashtable customData = null;
            // The copy lets a failed check return with the caller's channel unchanged.
            if (myCh != null) {
                // When editing, a copy of the incoming channel is filled in and copied back
                // only after every check passes.
                returnData = new ChannelInfo();
                CopyChannelFields(myCh, returnData);
            }
            else {
                returnData = new ChannelInfo();
            }
            // An edited channel keeps its own CustomizedData table, while a new channel starts
            // with an empty one.
            if (myCh != null) {
                customData = myCh.CustomizedData;
            }
            else {
                customData = new Hashtable();
            }
            returnData.Name = this.channelName.Text;            
            //資源來源
            returnData.Resource = PhotoResource.Flickr;
            returnData.Source = "Flickr";
            int nResult;
            // 獨立帳號相簿
            if ((bool)rbMyAlbum.IsChecked) {
                returnData.AlbumMode = ALBUMMODE.MYALBUM;
                returnData.Account = userAccount.Text;
                returnData.Password = userPassword.Password;
                returnData.ChannelURL = "http://www.flickr.com/photos/" + ((PlugIn)m_plugin).GetUserId(returnData.Account);
                // An empty account or password returns silently, leaving the window open with no
                // message.
                if (returnData.Account == string.Empty || returnData.Password == string.Empty) {
                    return;
                }
            }
            // 公用帳號相簿
            if ((bool)rbGeneralAccount.IsChecked) {
                returnData.AlbumMode = ALBUMMODE.GENERALACCOUNT;
                returnData.Account = generalAccount.Text;
                returnData.ChannelURL = "http://www.flickr.com/photos/" + ((PlugIn)m_plugin).GetUserId(returnData.Account);
                if (returnData.Account == string.Empty) {
                    return;
                }
            }
            // 關鍵字相簿(擴展模式)
            if ((bool)rbSearch.IsChecked) {
                returnData.AlbumMode = ALBUMMODE.ALBUMCLASS;
                returnData.AlbumClass = ALBUMCLASS.SEARCH;
                returnData.Keyword = keyword.Text;
                // The keyword is URL-encoded before it goes into the q parameter, so "sunset
                // beach" becomes "sunset+beach".
                returnData.ChannelURL = "http://www.flickr.com/search/?q=" + System.Web.HttpUtility.UrlEncode(returnData.Keyword) + "&w=all";
                if (returnData.Keyword == string.Empty) {
                    return;
                }
            }
            // 播放模式
            if ((bool)rbRandom.IsChecked) {
                returnData.PlayStyle = PLAYSTYLE.RANDOM;
            }
            if ((bool)rbSequence.IsChecked) {
                returnData.PlayStyle = PLAYSTYLE.SEQUENCE;
            }
            // Any result other than 33024 counts as a failure. Only general-account and search
            // channels get a message, and in every failure case the window stays open.
            nResult = ((PlugIn)m_plugin).CheckValid(returnData);
            if (nResult != 33024) {
                if ((bool)rbGeneralAccount.IsChecked) {
                    System.Windows.MessageBox.Show("不合法的帳號名稱");
                    return;
                }
                if ((bool)rbSearch.IsChecked) {
                    System.Windows.MessageBox.Show("此關鍵字找不到圖片");
                }
                return;
            }
            returnData.CustomizedData = customData;
            // Copying the fields back and handing over myCh itself means the host receives the
            // same object the caller passed to setChannel, now updated.
            if (myCh != null) {
                CopyChannelFields(returnData, myCh);
                returnData = myCh;
            }
            this.m_host.SetChannelData(m_plugin, returnData);
            Close();
        }

        /// <summary>
        /// Copies all eleven channel fields. CustomizedData is a reference type, so both channels
        /// end up sharing one Hashtable rather than separate copies.
        /// </summary>
        private static void CopyChannelFields(ChannelInfo source, ChannelInfo target) {
            target.Name = source.Name;
            target.Resource = source.Resource;
            target.Source = source.Source;
            target.AlbumMode = source.AlbumMode;
            target.AlbumClass = source.AlbumClass;
            target.Account = source.Account;
            target.Password = source.Password;
            target.Keyword = source.Keyword;
            target.ChannelURL = source.ChannelURL;
            target.PlayStyle = source.PlayStyle;
            target.CustomizedData = source.CustomizedData;
        }

        /// <summary>
        /// list轉換成string
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private string ListToString(List<string> list) {
            // Each item is stored under its index as a string key. For example, ["a","b"] becomes
            // {"0":"a","1":"b"} before encoding.
            Hashtable h = new Hashtable();
            string returnString = string.Empty;
            // 沒有圖片
            if (list == null || list.Count == 0) {
                return returnString;
            }
            int i = 0;
            // Hashtable enumeration order is unspecified, so in the encoded text the pairs need
            // not follow the list order.
            foreach (string data in list) {
                h.Add(i.ToString(), data);
                i++;
            }
            returnString = HashToString(h);
            return returnString;
        }


        /// <summary>
        /// Hash轉換成string
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        public string HashToString(Hashtable h) {
            // Each key and value is URL-encoded and followed by "&", so a trailing "&" is always
            // present. For example, {"0":"a b"} gives "0=a+b&". Because '=' and '&' inside values
            // are encoded, StringToHash can split the text back apart. Keys and values are cast to
            // string, so non-string entries throw InvalidCastException.
            if (h == null) {
                return string.Empty;
            }
            string returnData = string.Empty;
            foreach (DictionaryEntry de in h) {
                returnData += System.Web.HttpUtility.UrlEncode((string)de.Key) + "=" + System.Web.HttpUtility.UrlEncode((string)de.Value) + "&";
            }
            return returnData;
        }

        /// <summary>
        /// string轉換為list
        /// </summary>
        /// <param name="stringlist"></param>
        /// <returns></returns>
        private List<string> StringToList(string stringlist) {
            Hashtable stringHash = new Hashtable();
            List<string> list = new List<string>();
            // Null and empty input both return an empty list before StringToHash is reached.
            if (stringlist == null || stringlist == string.Empty) {
                return list;
            }
            // 先轉換為hash
            stringHash = StringToHash(stringlist);
            // Values come out in Hashtable enumeration order, which is not the numeric order of
            // their "0", "1", ... keys.
            foreach (DictionaryEntry item in stringHash) {
                list.Add((string)item.Value);
            }
            return list;
        }

        /// <summary>
        /// string轉換為hash
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Hashtable StringToHash(string data) {
            Hashtable returnHash = new Hashtable();
            if (data == string.Empty) {
                return returnHash;
            }
            // Each lazy match takes text up to the first "=" as the key and up to the next "&" as
            // the value. For example, "a=1&b=x+y&" gives {"a":"1","b":"x y"}. A final pair with no
            // trailing "&" is not matched and is dropped.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(.*?)=(.*?)&");
            System.Text.RegularExpressions.MatchCollection matches = regex.Matches(data);
            string key = string.Empty;
            string value = string.Empty;
            foreach (System.Text.RegularExpressions.Match match in matches) {
                key = System.Web.HttpUtility.UrlDecode(match.Groups[1].Value);
                value = System.Web.HttpUtility.UrlDecode(match.Groups[2].Value);
                // Hashtable.Add throws ArgumentException if the same decoded key appears twice.
                returnHash.Add(key, value);
            }
            return returnHash;
        }

        ///<summary>
        ///Window1的建構方法
        ///</summary>
        ///<remarks>
        ///The Window建構方法為產生一個Window1式窗體。
        ///</remarks>
        public Window1() {
            // Creates the named controls that setChannel and bnDone_Click read and write.
            InitializeComponent();
        }

        ///<summary>
        ///在設定視窗中按下取消按鈕時觸發此事件
        ///</summary>
        ///<remarks>
        ///The bnCancel_Click is the event that happen when the user click the cancel button in setting window.
        ///</remarks>
        private void bnCancel_Click(object sender, RoutedEventArgs e) {
            // Closes without calling SetChannelData, so the host gets nothing. myCh is also
            // unchanged, because bnDone_Click only edits a copy until every check passes.
            Close();
        }
    }
}
