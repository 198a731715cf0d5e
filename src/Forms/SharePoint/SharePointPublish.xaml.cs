using System.Windows;
using MimeRo.SharePoint;

namespace MimeRo.Forms.SharePoint
{
    /// <summary>
    /// Interaction logic for SharePointPublish.xaml
    /// </summary>
    public partial class SharePointPublish
    {
        /// <summary>
        /// Offers the paths published to before, the most recent first and preselected.
        /// </summary>
        public SharePointPublish()
        {
            InitializeComponent();

            SharePointPath.ItemsSource = AddinModule.CurrentInstance.userSettings.SharePointPaths;
            SharePointPath.SelectedIndex = 0;
            this.SetInteropHelperAndClosingEvent();
        }

        /// <summary>
        /// The path moves to the top of the remembered paths, and the window closes before
        /// publishing starts.
        /// </summary>
        private void PublishButton_Click(object sender, RoutedEventArgs e)
        {
            string path = SharePointPath.Text;
            AddinModule.CurrentInstance.userSettings.UpdateSharePointPaths(path);
            Close();
            SharePointPublisher.ExportAndSave(path);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
