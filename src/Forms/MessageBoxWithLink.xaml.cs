using System.Diagnostics;
using System.Windows;

namespace MimeRo.Forms
{
    /// <summary>
    /// Interaction logic for MessageBoxWithLink.xaml
    /// </summary>
    public partial class MessageBoxWithLink
    {
        private readonly string url;

        /// <summary>
        /// The link shows linkText and opens url, which may be a web address or a mailto link.
        /// Without an owner, the window is tied to Excel through the interop helper instead.
        /// </summary>
        public MessageBoxWithLink(string title, string message, string url, string linkText, Window owner = null)
        {
            InitializeComponent();

            Title = title;
            MessageTitle.Text = title;
            Message.Text = message;
            LinkText.Text = linkText;
            this.url = url;

            if (owner != null)
            {
                Owner = owner;
            }
            else
            {
                this.SetInteropHelperAndClosingEvent();
            }
        }

        private void Link_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo(url));
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
