/*
 * Lets the user choose between reusing the last account and setting up a new one. Tag must hold
 * the MainWindow, since every button handler casts it and passes the choice on to it. When the
 * control loads, it fills in its localized captions, shows the main panel and hides the loading
 * panel.
 */
using DigitalFrame.PluginInterface;
using DigitalFrame.StructureDefine;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace Facebook
{
    /// <summary>
    /// category.xaml 的互動邏輯
    /// </summary>
    public partial class Category : UserControl
    {
        public Category()
        {
            InitializeComponent();
            textLoading.Text = Properties.Resources.String_LastUser_Loading;
            Loaded += new RoutedEventHandler(Category_Loaded);
        }
        void Category_Loaded(object sender, RoutedEventArgs e)
        {
            textTitle.Text = Properties.Resources.String_Type_Selection;
            rbLastAccount.Content = Properties.Resources.String_Type_LastAccount;
            rbNewAccount.Content = Properties.Resources.String_Type_NewAccount;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnNext.Content = Properties.Resources.Button_Next;
            Main.Visibility = Visibility.Visible;
            spLoading.Visibility = Visibility.Hidden;

        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            MainWindow win= ((MainWindow)Tag);
            // IsChecked is a nullable bool, so comparing it with true treats an unset value as
            // unchecked. If neither radio button is checked, Next does nothing.
            if (rbLastAccount.IsChecked == true)
            {
                // The main panel is swapped for the loading panel before SubcribeType(1) is
                // called, so the user sees progress while the last account is reloaded.
                Main.Visibility = Visibility.Hidden;
                spLoading.Visibility = Visibility.Visible;
                win.SubcribeType(1);
            }
            else if (rbNewAccount.IsChecked == true)
            {
                win.Category_NextTo_Logout();
            }
        }
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).Close();
        }
    }
}
