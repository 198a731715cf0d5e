/*
 * A COM-visible WinForms control whose constructor lays out a single label that fills the pane,
 * with 8-pixel side padding on the system Info colour, telling the user that the export shows
 * fixed values.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MimeRo.Forms.Export
{
    /// <summary>
    /// Task pane shown above a workbook made by the static Excel export. AddinModule's
    /// staticExportPane loads it through its ProgID.
    /// </summary>
    [ComVisible(true)]
    [ProgId("MimeRo.Forms.Export.StaticExportDocument")]
    [Guid("CC29A4A7-0378-4BCF-8DC9-3BE9B9636E1C")]
    public class StaticExportDocument : UserControl
    {
        private Label message;

        public StaticExportDocument()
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
            this.message.Text = "This workbook is a static export from RalteTra. Its visualizations and reports show fixed values and are not updated.";
            this.message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StaticExportDocument
            // 
            this.BackColor = System.Drawing.SystemColors.Info;
            this.Controls.Add(this.message);
            this.Name = "StaticExportDocument";
            this.ResumeLayout(false);
        }
    }
}
