/*
 * Fills the list with the plug-ins the caller assigns, named in the resources' culture, and on a
 * choice sends that plug-in with this window's top-left corner to the control center, then closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using DigitalFrame.MessageDefine;
using DigitalFrame.PluginInterface;
using DigitalFrame.TerminalManager;

namespace EvtaTix
{
    /// <summary>
    /// Subscribing to a channel: the user picks a plug-in, whose wizard the control center then
    /// opens at this window's place.
    /// </summary>
    public partial class Subcribed : Window
    {
        private List<DFPlugin> _pluginList = new List<DFPlugin>();

        public Subcribed()
        {
            InitializeComponent();
        }

        public List<DFPlugin> PluginList
        {
            get { return _pluginList; }
            // Each assignment clears and rebuilds every row, and each row keeps its plug-in in Tag
            // for the click handler.
            set
            {
                _pluginList = value;
                // With no resource culture set, the current UI culture's name picks the display
                // language.
                string language = (Properties.Resources.Culture ?? CultureInfo.CurrentUICulture).Name;
                lbPlugins.Items.Clear();
                foreach (DFPlugin plugin in _pluginList)
                {
                    lbPlugins.Items.Add(new ListBoxItem { Content = plugin.GetPluginName(language), Tag = plugin });
                }
            }
        }

        private void OnPluginChosen(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = lbPlugins.SelectedItem as ListBoxItem;
            // With nothing selected, no message is sent and the window stays open.
            if (item == null)
                return;
            Hashtable setting = new Hashtable();
            setting.Add("plugin", item.Tag);
            setting.Add("point", new Point(Left, Top));
            DFTM.Instance.SendMsg(UIActionMsg.MSG_PLUGIN_SETTING, setting);
            Close();
        }
    }
}
