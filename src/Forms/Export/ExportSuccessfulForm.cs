/*
 * Shows a post-export message window that reports the export and lets the user open the exported
 * file or reveal it in Explorer. The constructor fills the title and message text and keeps the
 * file path for both buttons. A PDF opens through its default shell handler; any other file is
 * opened as a workbook in the running Excel instance. Each button closes the window before acting.
 */
using System.IO;
using System.Windows;
using MimeRo.Helpers;
using MimeRo.Logging;

namespace MimeRo.Forms.Export
{
    /// <summary>
    /// Interaction logic for ExportSuccessful.xaml
    /// </summary>
    public partial class ExportSuccessful
    {
        private readonly string filePath;

        public ExportSuccessful(string title, string message, string filePath, Window owner = null)
        {
            InitializeComponent();

            MessageTitle.Text = title;
            Message.Text = message;
            this.filePath = filePath;

            // A given owner becomes the WPF Owner; only ownerless windows go through the interop
            // helper extension.
            if (owner != null)
            {
                Owner = owner;
            }
            else
            {
                this.SetInteropHelperAndClosingEvent();
            }

        }

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenFile_OnClick(object sender, RoutedEventArgs e)
        {
            //Open exported file
            if (File.Exists(filePath))
            {
                // This runs only when the file still exists; otherwise the click does nothing and
                // the window stays open.
                Close();
                
                // The test is case-insensitive and looks only at the ending, so "report.PDF" goes
                // to the shell, while "report.xlsx" opens in Excel.
                if (filePath.ToLower().EndsWith("pdf"))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath));
                }
                else
                {
                    AddinModule.CurrentInstance.ExcelApp.Workbooks.Open(filePath);
                }

                
            }

        }

        private void OpenFolder_OnClick(object sender, RoutedEventArgs e)
        {
            Close();

            //Open exported file location folder
            try
            {
                // Explorer's /select switch opens the containing folder with the file highlighted,
                // and the quotes keep a path with spaces as one argument.
                string argument = "/select, \"" + filePath + "\"";
                System.Diagnostics.Process.Start("explorer.exe", argument);
            }
            catch (System.Exception ex)
            {
                // A failure to start Explorer is only logged. The window is already closed by
                // then.
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, ex.FormatExceptionMessage());
            }
        }

       
    }
}
