/*
 * Opens the setup wizard with a welcome page. When the control loads, it fills six text blocks and
 * the button captions from resources. Next calls SubcribeType(0) on the MainWindow held in Tag,
 * and Cancel closes that window.
 */
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System.Windows;
using System.Windows.Controls;
namespace Facebook
{
    /// <summary>
    /// welcome.xaml 的互動邏輯
    /// </summary>
    public partial class Welcome : UserControl
    {
        public Welcome()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(Welcome_Loaded);
        }

        private void Welcome_Loaded(object sender, RoutedEventArgs e)
        {
            t1.Text=Properties.Resources.Welcome_1;
            t2.Text = Properties.Resources.Welcome_2;
            t3.Text = Properties.Resources.Welcome_3;
            t4.Text = Properties.Resources.Welcome_4;
            t5.Text = Properties.Resources.Welcome_5;
            t6.Text = Properties.Resources.Welcome_6;
            bnNext.Content = Properties.Resources.Button_Next;
            bnCancel.Content = Properties.Resources.Button_Cancel;
        }

        /// <summary>
        /// Passes 0 to SubcribeType, while the account-choice page passes 1 when the last account
        /// is chosen.
        /// </summary>
        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).SubcribeType(0);
        }
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).Close();
        }
    }
}
