using System.Windows;

namespace MimeRo.Forms
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public partial class MessageBox
    {
        /// <summary>
        /// Without an owner, the window is tied to Excel through the interop helper instead.
        /// </summary>
        public MessageBox(string message, Window owner = null)
        {
            InitializeComponent();

            Message.Text = message;

            if (owner != null)
            {
                Owner = owner;
            }
            else
            {
                this.SetInteropHelperAndClosingEvent();
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
