using System.Windows;

namespace MimeRo.Forms
{
    /// <summary>
    /// Interaction logic for TwoLineMessageBox.xaml
    /// </summary>
    public partial class TwoLineMessageBox
    {
        /// <summary>
        /// Shows the two texts as separate lines, the first stating the problem and the second
        /// what to do about it.
        /// </summary>
        public TwoLineMessageBox(string line1, string line2)
        {
            InitializeComponent();

            Line1.Text = line1;
            Line2.Text = line2;
            this.SetInteropHelperAndClosingEvent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
