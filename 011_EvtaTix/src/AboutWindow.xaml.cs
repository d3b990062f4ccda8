using System.Windows;

namespace EvtaTix
{
    /// <summary>The About dialog of the tray menu.</summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
