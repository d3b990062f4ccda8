/*
 * Shows the first step of the subscription wizard, a set of radio buttons for the subscription
 * type. Their captions come from the resources once the control has loaded. Next passes the
 * checked choice to the MainWindow held in Tag as an index, and Cancel closes that window, so Tag
 * must hold the MainWindow before either button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace FlickrPlugin
{
    /// <summary>
    /// Interaction logic for Category.xaml
    /// </summary>
    public partial class Category : UserControl
    {
        public Category()
        {
            // Required to initialize variables
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Category_Loaded);
        }

        /// <summary>
        /// Runs on every Loaded event, so the captions are set again if the control is loaded
        /// again.
        /// </summary>
        void Category_Loaded(object sender, RoutedEventArgs e)
        {
            textTitle.Text = Properties.Resources.String_Type_Selection;
            rbMyAccount.Content = Properties.Resources.String_Type_MyAccount;
            rbGeneralAccount.Content = Properties.Resources.String_Type_GeneralAccount;
            rbInteresting.Content = Properties.Resources.String_Type_Interesting;
            rbKeyword.Content = Properties.Resources.String_Type_Keyword;
            bnCancel.Content = Properties.Resources.Button_Cancel;
            bnNext.Content = Properties.Resources.Button_Next;
        }

        private void OnButtonNextClick(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Tag;
            // The index order is My Account 0, General Account 1, Interesting 2 and Keyword 3; if
            // no button is checked, nothing is called.
            if (rbMyAccount.IsChecked == true)
            {
                mainWindow.SubcribeType(0);
            }
            else if (rbGeneralAccount.IsChecked == true)
            {
                mainWindow.SubcribeType(1);
            }
            else if (rbInteresting.IsChecked == true)
            {
                mainWindow.SubcribeType(2);
            }
            else if (rbKeyword.IsChecked == true)
            {
                mainWindow.SubcribeType(3);
            }
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Tag).Close();
        }

    }
}
