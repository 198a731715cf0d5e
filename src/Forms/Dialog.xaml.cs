using System.Windows;

namespace MimeRo.Forms
{
    /// <summary>
    /// Interaction logic for Dialog.xaml
    /// </summary>
    public partial class Dialog
    {
        /// <summary>
        /// A yes/no question. ShowDialog returns true for the yes button and false for the no
        /// button or when the window is closed.
        /// </summary>
        public Dialog(string message, string yesText, string noText)
        {
            InitializeComponent();

            Message.Text = message;
            YesButton.Content = yesText;
            NoButton.Content = noText;
            this.SetInteropHelperAndClosingEvent();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
