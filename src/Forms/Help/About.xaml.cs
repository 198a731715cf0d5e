/*
 * A WPF About window that shows the version from Helpers.GetVersion once its XAML is loaded, sets
 * Excel's main window as its owner, and closes on its button.
 */
using System.Windows;

namespace MimeRo.Forms.Help
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About
    {
        public About()
        {
            InitializeComponent();

            Version.Text = "Version " + Helpers.Helpers.GetVersion();
            this.SetInteropHelperAndClosingEvent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
