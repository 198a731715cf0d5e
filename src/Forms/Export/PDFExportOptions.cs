/*
 * Collects PDF export choices in a modal dialog. The constructor stores the object to export and
 * defaults to the whole workbook. The OK handler reads the radio buttons and the page range into
 * public properties, checks them, and ends the dialog through DialogResult. The caller reads those
 * properties after ShowDialog returns true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using MimeRo.Localizations;
using Binding = System.Windows.Data.Binding;

namespace MimeRo.Forms.Export
{
    /// <summary>
    /// Interaction logic for PDFExportOptions.xaml
    /// </summary>
    public partial class PDFExportOptions
    {
        /// <summary>
        /// Object to export; it is read only when the Selection option is checked.
        /// </summary>
        private object selectedShape;

        public PDFExportOptions(object exportShape)
        {
            InitializeComponent();

            // Stays as the result if no option radio button is checked when OK is pressed.
            SelectedExportOption = PdfExportOption.Workbook;
            selectedShape = exportShape;
            this.SetInteropHelperAndClosingEvent();
        }

        public PdfExportOption SelectedExportOption { get; set; }
        public bool IsPageRangeSelected { get; set; }
        public int? RangeFrom { get; set; }
        public int? RangeTo { get; set; }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (WholeWorkbook.IsChecked == true)
            {
                SelectedExportOption = PdfExportOption.Workbook;
            }
            else if (ActiveWorksheet.IsChecked == true)
            {
                SelectedExportOption = PdfExportOption.ActiveSheet;
            }
            else if (Selection.IsChecked == true)
            {
                SelectedExportOption = PdfExportOption.Selection;

                //Only a chart, a range of several cells or a group can be exported as selection
                if (!(selectedShape is Microsoft.Office.Interop.Excel.Chart ||
                    selectedShape is Microsoft.Office.Interop.Excel.Range selectedRange && selectedRange.Cells.Count > 1 ||
                    selectedShape is Microsoft.Office.Interop.Excel.GroupObject))
                {
                    // Setting DialogResult to false closes the modal dialog, so the caller sees a
                    // cancel rather than a chance to change the choice.
                    new MessageBox(PdfExportOptions.PdfExportSelectionWarning, this).ShowDialog();
                    DialogResult = false;
                    return;
                }

            }

            IsPageRangeSelected = PageRangeFromTo.IsChecked == true;

            // RangeFrom and RangeTo are set only here; with the box unchecked they keep their
            // previous values, which start as null.
            if (IsPageRangeSelected)
            {
                //Check if values are valid
                if (Int32.TryParse(PageRangeFrom.Text, out var from) && Int32.TryParse(PageRangeTo.Text, out var to))
                {
                    RangeFrom = from;
                    RangeTo = to;
                }
                else
                {
                    new MessageBox(PdfExportOptions.SelectedPageRangeNotValid, this).ShowDialog();
                    DialogResult = false;
                    return;
                }
            }

            DialogResult = true;
            Close();
        }

        
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }

        private void DragMove(object sender, MouseButtonEventArgs e)
        {
            // Calls the parameterless Window.DragMove, not this handler of the same name.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void PreviewTextInputIsInteger(object sender, TextCompositionEventArgs e)
        {
            // Checks each typed piece of text on its own: "5" passes, while "-" or "a" is blocked.
            if (!int.TryParse(e.Text, out _))
            {
                e.Handled = true;
            }
        }

        private void PageRangeFromTo_Checked(object sender, RoutedEventArgs e)
        {
            PageRangeFrom.IsEnabled = true;
            PageRangeTo.IsEnabled = true;
        }

        private void PageRangeFromTo_Unchecked(object sender, RoutedEventArgs e)
        {
            PageRangeFrom.IsEnabled = false;
            PageRangeTo.IsEnabled = false;
        }


    }
}
