/*
 * A COM-visible WinForms control whose constructor builds one docked label, with 8-pixel side
 * padding on the system Info colour, asking the user to update before working with the workbook's
 * visualizations.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MimeRo.Forms
{
    /// <summary>
    /// Task pane shown above a workbook saved by a newer RalteTra version. AddinModule's
    /// notificationPane loads it through its ProgID.
    /// </summary>
    [ComVisible(true)]
    [ProgId("MimeRo.Forms.Notification")]
    [Guid("4C377256-06EC-4FAA-8FB5-5A9475BF4379")]
    public class Notification : UserControl
    {
        private Label message;

        public Notification()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // message
            // 
            this.message.Dock = System.Windows.Forms.DockStyle.Fill;
            this.message.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.message.Text = "This workbook was created with a newer version of RalteTra. Update RalteTra to work with its visualizations.";
            this.message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Notification
            // 
            this.BackColor = System.Drawing.SystemColors.Info;
            this.Controls.Add(this.message);
            this.Name = "Notification";
            this.ResumeLayout(false);
        }
    }
}
