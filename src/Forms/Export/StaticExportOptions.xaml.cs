using System.Windows;

namespace MimeRo.Forms.Export
{
    /// <summary>
    /// Interaction logic for StaticExportOptions.xaml
    /// </summary>
    public partial class StaticExportOptions
    {
        public StaticExportOptions()
        {
            InitializeComponent();
            this.SetInteropHelperAndClosingEvent();
        }

        /// <summary>
        /// True when the worksheets' snapshot is exported as well as the named ranges' data. Read
        /// only after ShowDialog returned true.
        /// </summary>
        public bool IsSnapshotExport { get; private set; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            IsSnapshotExport = SnapshotExport.IsChecked == true;
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
