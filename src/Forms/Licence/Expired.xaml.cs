using System.Diagnostics;
using System.Windows;

namespace MimeRo.Forms.Licence
{
    /// <summary>
    /// Interaction logic for Expired.xaml
    /// </summary>
    public partial class Expired
    {
        /// <summary>
        /// trialEnded is false when the licence passed its expiry date, and true when the trial's
        /// usage days are used up or the licence belongs to another computer.
        /// </summary>
        public Expired(bool trialEnded)
        {
            InitializeComponent();

            Message.Text = trialEnded
                ? "Your RalteTra Viewer trial has ended, or this licence is not valid on this computer."
                : "Your RalteTra Viewer licence has expired.";
            this.SetInteropHelperAndClosingEvent();
        }

        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://viewer-shop.example/buy"));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
