/*
 * Inserts annotation marks into the active Excel sheet for a numbered menu choice. The choice can
 * be a borderless text box holding a symbol or placeholder text, an outlined oval, a symbol
 * appended to the first selected cell, or a scenario colour style applied to the selected range.
 * InsertAComment reads Excel's edit mode, leaves it with Escape, picks one branch from the index
 * and that mode, then may press F2 so the user can go on typing. The shape branches share
 * InsertShape, which places the new shape from whatever is selected; the character branch shares
 * GetSymbolForSelectedIndex with the text box styling.
 */
using System;
using System.Globalization;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;


namespace MimeRo.Reporting
{
    /// <summary>
    /// Has only static members and no instance state; every call works on the add-in's current
    /// Excel application, its active sheet and its default style.
    /// </summary>
    class Commenting
    {
        #region attributes
        /// <summary>
        /// Width and height, in points, of the text box created for a symbol choice.
        /// </summary>
        private const int COMMENT_SIZE = 19;
        #endregion attributes
        #region methods
        #region insert

        /// <summary>
        /// The edit mode read here stays in effect for the whole call even after Escape is sent.
        /// For example, index 3 outside edit mode makes a text box holding a symbol, while index 3
        /// inside edit mode appends that symbol to the first selected cell and then presses F2.
        /// Index 11 in edit mode matches no branch and only F2 is sent.
        /// </summary>
        public static void InsertAComment(int selectedIndex)
        {
            try
            {
                // exit edit mode
                var editMode = WorksheetHelpers.IsExcelInEditModeCheckViaInteractive();
                // Escape is sent before anything touches the sheet, because shape and cell changes
                // made while a cell is being edited would not go through.
                if (editMode)
                    MimeRo.AddinModule.CurrentInstance.ExcelApp.SendKeys("{ESCAPE}");



                // if it is a text box insert shape style
                if (ShouldInsertTextBoxWithSymbol(selectedIndex, editMode))
                {
                    var shape = InsertShape(true);
                    if (shape != null)
                        StyleTheShape(selectedIndex, shape);
                }
                else if (ShouldInsertOval(selectedIndex))
                {
                    var shape = InsertShape(false);
                    if (shape != null)
                        StyleTheOval(shape);
                }

                // if it is a character insertion slect selected
                else if (ShouldInsertChar(selectedIndex, editMode))
                {
                    // Indices above 15 always come here, and so do indices below 10 when Excel was
                    // in edit mode.
                    InsertCharForSelectedIndex(selectedIndex);
                }

                // if it is the color apply color to range
                else if (!editMode)
                {
                    // Reached only outside edit mode for indices 12 to 15 or any other index that
                    // matches no earlier test; the ApplyColorToRange switch handles only 12 to 15.
                    ApplyColorToRange(selectedIndex);
                }


                // if it is comment, insert character we should wrire text so F2 should be pressed
                if (editMode || ShouldInsertChar(selectedIndex, editMode))
                    MimeRo.AddinModule.CurrentInstance.ExcelApp.SendKeys("{F2}");

            }
            catch (Exception e)
            {
                // Any COM failure during the insert is logged and not rethrown, so the ribbon call
                // returns normally.
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
            }
        }


        private static bool ShouldInsertTextBoxWithSymbol(int selectedIndex, bool editMode)
        {
            // Indices 0 to 9 produce a symbol text box and 11 a comment text box, both only
            // outside edit mode.
            return !editMode && (selectedIndex < 10 || selectedIndex == 11);
        }

        private static bool ShouldInsertChar(int selectedIndex, bool editMode)
        {
            // Must stay the same test as the one used for the F2 decision in InsertAComment, or
            // the cursor would not be put back into the cell after a symbol insert.
            return selectedIndex > 15 || (editMode && selectedIndex < 10);
        }

        private static bool ShouldInsertOval(int selectedIndex)
        {
            return selectedIndex == 10;
        }

        private static bool ShouldInsertTextBox(int selectedIndex)
        {
            return selectedIndex == 11;
        }

        /// <summary>
        /// The anchor point comes from the first matching case, in this order: a cell range gives
        /// its top-left corner, the active chart and a group give their centre, and anything else
        /// gives its top-left plus 10 points. If that last read fails, x and y stay 0 and the shape
        /// lands at the top-left of the sheet.
        /// </summary>
        private static Microsoft.Office.Interop.Excel.Shape InsertShape(bool addTextbox)
        {
            // create style for the text form
            var sheet = MimeRo.Helpers.WorksheetHelpers.GetActiveWorksheet();
            var selection = MimeRo.AddinModule.CurrentInstance.ExcelApp.Selection;
            Range range = selection as Range;
            GroupObject group = selection as GroupObject;
            Chart chart = MimeRo.AddinModule.CurrentInstance.ExcelApp.ActiveChart;

            double x = 0;
            double y = 0;

            if (range != null)
            {
                x = range.Left;
                y = range.Top;

            }
            else if (chart != null)
            {
                // The chart's Parent is the object that holds the chart on the sheet, so its Left,
                // Top, Width and Height are sheet coordinates.
                x = chart.Parent.Left + chart.Parent.Width / 2;
                y = chart.Parent.Top + chart.Parent.Height / 2;
            }
            else if (group != null)
            {
                x = group.Left + group.Width / 2;
                y = group.Top + group.Height / 2;
            }
            else
            {
                try
                {
                    x = MimeRo.AddinModule.CurrentInstance.ExcelApp.Selection.Left + 10;
                    y = MimeRo.AddinModule.CurrentInstance.ExcelApp.Selection.Top + 10;
                }
                catch (Exception e)
                {
                    LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(e));
                }
            }

            // The oval size turns millimetres into points (72 points per inch, 25.4 mm per inch):
            // 14 mm by 7 mm becomes about 39.7 by 19.8 points.
            if (addTextbox)
                return sheet.Shapes.AddTextbox(Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal, (float)x, (float)y, COMMENT_SIZE, COMMENT_SIZE);
            else
                return sheet.Shapes.AddShape(Microsoft.Office.Core.MsoAutoShapeType.msoShapeOval, (float)x, (float)y, 14 * 72f / 25.4f, 7 * 72f / 25.4f);
        }

        /// <summary>
        /// Font size 12 is set first and is kept for symbol boxes. For index 11 the comment font
        /// settings then override it and the box widens to 150 points with wrapping on. For
        /// example, index 3 gives a single symbol in the highlight colour with no wrapping.
        /// </summary>
        private static void StyleTheShape(int selectedIndex, Microsoft.Office.Interop.Excel.Shape shape)
        {
            if (shape != null)
            {
                shape.TextFrame2.TextRange.Font.Size = 12;
                // if it is a bullet set positions
                if (selectedIndex < 10)
                {
                    // set bullet params
                    shape.TextFrame2.TextRange.Text = GetSymbolForSelectedIndex(selectedIndex).ToString(CultureInfo.InvariantCulture);
                    shape.TextFrame2.TextRange.Font.Fill.ForeColor.RGB = AddinModule.CurrentInstance.DefaultStyle.highlight.ToArgb();
                    shape.TextFrame2.WordWrap = Microsoft.Office.Core.MsoTriState.msoFalse;
                }
                // if it is not set different width and text 
                else
                {                    
                    shape.Width = 150;
                    shape.TextFrame2.TextRange.Text = "Add your comment here...";
                    shape.TextFrame2.WordWrap = Microsoft.Office.Core.MsoTriState.msoTrue;
                    // When the comment settings have no font, the null-conditional passes null as
                    // the font name.
                    shape.TextFrame2.TextRange.Font.Name = MimeRo.AddinModule.CurrentInstance.defaultStyle.commentsFontSettings.Font?.Name;
                    shape.TextFrame2.TextRange.Font.Size = MimeRo.AddinModule.CurrentInstance.defaultStyle.commentsFontSettings.Size;
                    shape.TextFrame2.TextRange.Font.Bold = MimeRo.AddinModule.CurrentInstance.defaultStyle.commentsFontSettings.IsBold ? Microsoft.Office.Core.MsoTriState.msoTrue : Microsoft.Office.Core.MsoTriState.msoFalse;
                    shape.TextFrame2.TextRange.Font.Italic = MimeRo.AddinModule.CurrentInstance.defaultStyle.commentsFontSettings.IsItalic ? Microsoft.Office.Core.MsoTriState.msoTrue : Microsoft.Office.Core.MsoTriState.msoFalse;
                    shape.TextFrame2.TextRange.Font.Fill.ForeColor.RGB = MimeRo.AddinModule.CurrentInstance.defaultStyle.commentsFontSettings.Color.ToArgb();                    
                }
                // disable backgorund visllible
                shape.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                shape.Line.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
                shape.TextFrame2.MarginLeft = 0;
                shape.TextFrame2.MarginRight = 0;
                shape.TextFrame2.MarginTop = 0;
                shape.TextFrame2.MarginBottom = 0;
                // disable resize
                shape.Placement = Microsoft.Office.Interop.Excel.XlPlacement.xlMove;
                shape.TextFrame2.AutoSize = Microsoft.Office.Core.MsoAutoSize.msoAutoSizeNone;

                // Selecting the new shape puts the user's next action on it; the oval is not
                // selected this way.
                shape.Select();

            }

        }

        /// <summary>
        /// The oval is drawn as an outline only: no fill, with a 1-point line in the style's
        /// highlight colour, moving with cells but not resizing with them.
        /// </summary>
        private static void StyleTheOval(Microsoft.Office.Interop.Excel.Shape shape)
        {
            shape.Fill.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;
            shape.Line.Visible = Microsoft.Office.Core.MsoTriState.msoCTrue;
            shape.Line.ForeColor.RGB = AddinModule.CurrentInstance.DefaultStyle.highlight.ToArgb();
            shape.Line.Weight = 1;
            shape.TextFrame2.MarginLeft = 0;
            shape.TextFrame2.MarginRight = 0;
            shape.TextFrame2.MarginTop = 0;
            shape.TextFrame2.MarginBottom = 0;
            // disable resize
            shape.Placement = Microsoft.Office.Interop.Excel.XlPlacement.xlMove;
            shape.TextFrame2.WordWrap = Microsoft.Office.Core.MsoTriState.msoFalse;
            shape.TextFrame2.TextRange.Font.Fill.ForeColor.RGB = MimeRo.AddinModule.CurrentInstance.DefaultStyle.highlight.ToArgb();
            shape.TextFrame2.AutoSize = Microsoft.Office.Core.MsoAutoSize.msoAutoSizeNone;
        }

        /// <summary>
        /// Indices 16 to 27 map to fixed symbols. Any other index adds to base code 9312, so index
        /// 3 gives the character with code 9315 and index 0 gives code 9312.
        /// </summary>
        private static char GetSymbolForSelectedIndex(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 16: return '∆';
                case 17: return '∑';
                case 18: return 'Ø';
                case 19: return '●';
                case 20: return '←';
                case 21: return '↑';
                case 22: return '→';
                case 23: return '↓';
                case 24: return '↖';
                case 25: return '↗';
                case 26: return '↘';
                case 27: return '↙';

            }
            return (char)(9312 + selectedIndex);

        }

        /// <summary>
        /// Only the top-left cell of the selection is changed, even when several cells are
        /// selected; a selection that is not a cell range does nothing.
        /// </summary>
        private static void InsertCharForSelectedIndex(int selectedIndex)
        {
            Range range = MimeRo.AddinModule.CurrentInstance.ExcelApp.Selection as Range;
            if (range != null)
            {
                var symbol = GetSymbolForSelectedIndex(selectedIndex);
                var cell = range.Cells[1, 1];
                cell.Value2 = GetValueFromRange(cell, symbol);

            }
        }

        /// <summary>
        /// Appends the symbol to the cell's current value as text, so a cell holding "Sales" with
        /// index 16 becomes "Sales∆". An empty cell gets the symbol alone. A numeric cell is turned
        /// into a string with the current culture's formatting.
        /// </summary>
        private static string GetValueFromRange(Range range, char c)
        {
            var currentValue = range.Value2;

            if (currentValue != null)
            {
                return currentValue.ToString() + c;
            }

            return c.ToString();
        }

        #endregion
        #region apply color
        /// <summary>
        /// Existing fill and all eight border kinds are cleared before the style is applied, so the
        /// range loses its old formatting even if the applicator fails. Indices 12 to 15 choose
        /// previous year, actual, forecast and target; any other index falls back to actual.
        /// </summary>
        private static void ApplyColorToRange(int selectedIndex)
        {

            // color the range
            //get selected range
            Range range = MimeRo.AddinModule.CurrentInstance.ExcelApp.Selection as Range;
            if (range == null)
                return;

            // new way
            range.Interior.ColorIndex = Microsoft.Office.Interop.Excel.XlColorIndex.xlColorIndexNone;

            // delete all borders
            range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlDiagonalDown].LineStyle =
                                                   Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;
            range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlDiagonalUp].LineStyle =
                                                   Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;
            range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeLeft].LineStyle =
                                                   Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;
            range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeTop].LineStyle =
                                                   Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;
            range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeBottom].LineStyle =
                                                   Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;
            range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlEdgeRight].LineStyle =
                                                   Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;
            range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideVertical].LineStyle =
                                                   Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;
            range.Borders[Microsoft.Office.Interop.Excel.XlBordersIndex.xlInsideHorizontal].LineStyle =
                                                   Microsoft.Office.Interop.Excel.XlLineStyle.xlLineStyleNone;

            //define scenario           
            MimeRo.Standards.Scenario scenario = MimeRo.AddinModule.CurrentInstance.defaultStyle.actual;

            // define the background
            switch (selectedIndex)
            {
                case 12:
                    scenario = MimeRo.AddinModule.CurrentInstance.defaultStyle.previousYear;
                    break;
                case 13:
                    scenario = MimeRo.AddinModule.CurrentInstance.defaultStyle.actual;
                    break;
                case 14:
                    scenario = MimeRo.AddinModule.CurrentInstance.defaultStyle.forecast;
                    break;
                case 15:
                    scenario = MimeRo.AddinModule.CurrentInstance.defaultStyle.target;
                    break;
            }

            try
            {
                // Errors from the style applicator are swallowed without logging, leaving the
                // range with its fill and borders already cleared.
                scenario.StyleApplicator.ApplyToRange(range, scenario);
            }
            catch (Exception)
            { }
        }
        #endregion apply color
        #endregion
    }
}
