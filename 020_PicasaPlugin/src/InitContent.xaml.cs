/*
 * The first page of the subscription wizard, where the user picks My Account, General Account or
 * Keyword. The labels come from resources once the control has loaded. Next passes that choice as
 * 0, 1 or 2 to SubcribeType on the MainWindow in Tag, and Cancel closes that window.
 */
using System.Windows;
using System.Windows.Controls;

namespace PicasaPlugin
{
    /// <summary>
    /// Interaction logic for InitContent.xaml
    /// </summary>
    public partial class InitContent : UserControl
    {
        public InitContent()
        {
            InitializeComponent();

            // The resource texts are applied on Loaded, so they replace whatever the XAML sets.
            this.Loaded += new RoutedEventHandler(InitContent_Loaded);
        }

        private void InitContent_Loaded(object sender, RoutedEventArgs e)
        {
            textTitle.Text = Properties.Resources.String_Type_Selection;
            rbMyAccount.Content = Properties.Resources.String_Type_MyAccount;
            rbGeneralAccount.Content = Properties.Resources.String_Type_GeneralAccount;
            rbKeyword.Content = Properties.Resources.String_Type_Keyword;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnNext.Content = Properties.Resources.Button_Next;
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            // Tag must hold the hosting MainWindow. If no option is checked, Next does nothing.
            MainWindow win = (MainWindow)this.Tag;

            //My Account, General Account or Keyword
            if (rbMyAccount.IsChecked == true)
            {
                win.SubcribeType(0);
            }
            else if (rbGeneralAccount.IsChecked == true)
            {
                win.SubcribeType(1);
            }
            else if (rbKeyword.IsChecked == true)
            {
                win.SubcribeType(2);
            }
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)this.Tag).Close();
        }
    }
}
