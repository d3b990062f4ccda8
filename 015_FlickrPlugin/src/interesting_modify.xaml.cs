/*
 * A dialog for renaming an existing channel of the interesting subscription type. Before Done is
 * clicked, the caller must set m_host and m_plugin and assign the channel through SetChannelInfo
 * or MyChannel, which also fills the title and name box. Done rejects an empty name; otherwise it
 * writes the name back to the channel, sets IsDelete, passes the channel to the host with
 * SetChannelData and closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DigitalFrame.StructureDefine;

namespace FlickrPlugin
{
	/// <summary>
	/// interesting_modify.xaml の相互作用ロジック
	/// </summary>
	public partial class Interesting_Modify : Window
	{
		/// <summary>
		/// Receives the edited channel in bnDone_Click, where it is used without a null check, so
		/// it must be set first.
		/// </summary>
		DigitalFrame.PluginInterface.DFPluginHost myHost;
		public DigitalFrame.PluginInterface.DFPluginHost m_host
		{
			get { return myHost; }
			set { myHost = value; }
		}
		private DigitalFrame.PluginInterface.DFPlugin myPlugin;
		public DigitalFrame.PluginInterface.DFPlugin m_plugin
		{
			get { return myPlugin; }
			set { myPlugin = value; }
		}

		ChannelInfo _channel;
		public ChannelInfo MyChannel
		{
			// Besides storing the channel, this fills the title (resource prefix followed by the
			// name) and the name box, so the value must be non-null.
			set
			{
				_channel = value;
				textTitle.Text = Properties.Resources.String_ModifyChannel_Title + _channel.Name;
				textChannelName.Text = _channel.Name;
			}
			get { return _channel; }
		}

		public Interesting_Modify()
		{
			this.InitializeComponent();
			this.Title = Properties.Resources.String_ModifyChannel_Channel_Source;
			this.textChannelNameTitle.Text = Properties.Resources.String_Fill_ChannelName;
			this.textSourceTitle.Text = Properties.Resources.String_ModifyChannel_Channel_Source_Title;
			this.textSource.Text = Properties.Resources.String_ModifyChannel_Channel_Source;
			this.textCategoryTitle.Text = Properties.Resources.String_Subcription_Type;
			this.textCategory.Text = Properties.Resources.String_Type_Interesting;

			bnDefaultName.Content = Properties.Resources.Button_Default;
			bnDone.Content = Properties.Resources.Button_Confirm;
			bnCancel.Content = Properties.Resources.Button_Cancel;
		}

		public void SetChannelInfo(ChannelInfo channel)
		{
			MyChannel = channel;
		}

		private void bnDefaultName_Click(object sender, RoutedEventArgs e)
		{
			// Changes only the text box; the channel itself is updated when Done is clicked.
			textChannelName.Text = Properties.Resources.Interesting_String_Default_ChannelName;
		}

		private void Header_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			// Lets the borderless header drag the window while the left button is held.
			this.DragMove();
		}

		private void OnButtonCloseClick(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void bnDone_Click(object sender, RoutedEventArgs e)
		{
			// An empty name shows a message and returns, so the window stays open and the channel
			// is unchanged.
			if (textChannelName.Text.Length == 0)
			{
				string msgString = Properties.Resources.String_MessageBox_ChannelName_Message;
				string msgCaptionString = Properties.Resources.String_MessageBox_ChannelName_Caption;
				MessageBox.Show(msgString, msgCaptionString, MessageBoxButton.OK, MessageBoxImage.Question);
				return;
			}

			// The name is written to the channel before it is handed to the host, so the host
			// receives the edited value.
			MyChannel.Name = textChannelName.Text;
			MyChannel.IsDelete = true;

			m_host.SetChannelData(m_plugin, MyChannel);
			this.Close();
		}
	}
}
