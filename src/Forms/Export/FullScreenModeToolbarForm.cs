using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Localizations;
using MimeRo.Logging;
using Binding = System.Windows.Data.Binding;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using Shape = Microsoft.Office.Interop.Excel.Shape;

namespace MimeRo.Forms.Export
{
    /// <summary>
    /// Interaction logic for FullScreenModeToolbar.xaml
    /// </summary>
    public partial class FullScreenModeToolbar
    {
        /// <summary>
        /// Filled from the sampled screen color in SetColorsBasedOnCurrentTheme; the close button
        /// falls back to it on mouse leave, so it must be set before the first hover.
        /// </summary>
        private SolidColorBrush themeColorBrush;
        /// <summary>
        /// Shapes on the active sheet when it was entered. Freeforms whose names are not in this
        /// list count as drawn during the session.
        /// </summary>
        private List<Shape> startingShapes = new List<Shape>();
        /// <summary>
        /// Freeform shapes drawn on the current sheet. They are reset on each sheet change, so only
        /// the last sheet's drawings reach the keep-or-discard prompt.
        /// </summary>
        private List<Shape> addedFreeformShapes = new List<Shape>();
        private int LineForeColor;
        /// <summary>
        /// The fields from here down hold the drawing defaults from before full screen, so
        /// CloseToolbar can put them back.
        /// </summary>
        private int LineBackColor;
        private float Weight;
        private float Transparency;
        private int FillForeColor;
        private int FillBackColor;
        private MsoTriState IsFillVisible;
        private MsoTriState InsetPen;

        public FullScreenModeToolbar()
        {
            InitializeComponent();
            this.SetInteropHelperAndClosingEvent();
        }

        /// <summary>
        /// Prepares the toolbar form before it's revealed, then sets fullscreen and opens it.
        /// </summary>
        public void SetFullScreenAndShow()
        {
            // Full screen is set first, so the print-area zoom below fits the full-screen window
            // size.
            AddinModule.CurrentInstance.ExcelApp.DisplayFullScreen = true;
            
            ExcelHandlers.ExcelState excelState = new ExcelHandlers.ExcelState();

            //Prevent flickering
            excelState.DisableScreenUpdating();
            
            //Draw invisible shape - it's properties will be set to default/current freeform shape properties
            //Freeform shape is required for this to work (drawing freeform shape changes drawing shape defaults)
            StoreShapeProperties();
            
            // This has to run after StoreShapeProperties. It releases and resets the shape lists,
            // and the probe shape created there is already deleted by then.
            SetCurrentWorksheet();
            
            ZoomToPrintArea();

            //Add event listener that watches for 'shape-added' event
            AddinModule.CurrentInstance.ExcelEvents.CommandBarsUpdate +=ExcelEventsOnCommandBarsUpdate;
           
            //Restore screen updating
            excelState.RestoreScreenUpdating();

            // The window starts fully transparent, and Animate fades it to opaque over one second.
            Opacity = 0;
            Show();
            Animate();
            // Runs after Show so Left and Width hold the values from CenterScreen. For example,
            // with Width 300 the window moves 150 further left, and Top -11 tucks it partly above
            // the screen edge.
            SetPosition();
            // This needs the final position, because the color sample is taken 20 px left of the
            // toolbar's Left at y = 10.
            SetColorsBasedOnCurrentTheme();
        }

        /// <summary>
        /// Creates a throwaway freeform only to read the current drawing defaults, and deletes it
        /// at once.
        /// </summary>
        private void StoreShapeProperties()
        {
            var drawingShape = GetDrawingShape();
            LineForeColor = drawingShape.Line.ForeColor.RGB;
            LineBackColor = drawingShape.Line.BackColor.RGB;
            Weight = drawingShape.Line.Weight;
            Transparency = drawingShape.Line.Transparency;
            InsetPen = drawingShape.Line.InsetPen;
            IsFillVisible = drawingShape.Fill.Visible;
            FillForeColor = drawingShape.Fill.ForeColor.RGB;
            FillBackColor = drawingShape.Fill.BackColor.RGB;
            drawingShape.Delete();
        }

        private void SetPosition()
        {
            Top = -11;
            Left -= Width / 2;
        }

        private void SetColorsBasedOnCurrentTheme()
        {
            //Take a color of the sample from point that is in the top left corner of Excel app
            var color = Helpers.Helpers.GetColorAt((int)Math.Truncate(Left) - 20, 10);

            //Set current worksheet and Close buttons to the same color
            themeColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(color.R, color.G, color.B));
            CurrentWorksheet.Background = themeColorBrush;
            CloseWindow.Background = themeColorBrush;
            
            //If color is dark change the foreground color of current worksheet and close buttons to 'white'
            if (StyleHelpers.Brightness(color) < 120)
            {
                var whiteBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));

                CurrentWorksheet.Foreground = whiteBrush;
                CloseWindow.Foreground = whiteBrush;
            }
        }

        private void Animate()
        {
            var toolbarOpacityAnimation = new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames();
            var kf1 = new System.Windows.Media.Animation.EasingDoubleKeyFrame(0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(new TimeSpan(0)));
            toolbarOpacityAnimation.KeyFrames.Add(kf1);
            // This key frame repeats kf1 at time zero, so opacity holds at 0 until the ramp to 1
            // ends at 1000 ms.
            var kf2 = new System.Windows.Media.Animation.EasingDoubleKeyFrame(0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 0)));
            toolbarOpacityAnimation.KeyFrames.Add(kf2);
            var kf3 = new System.Windows.Media.Animation.EasingDoubleKeyFrame(1, System.Windows.Media.Animation.KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 1000)));
            toolbarOpacityAnimation.KeyFrames.Add(kf3);
            BeginAnimation(OpacityProperty, toolbarOpacityAnimation);
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Full screen next worksheet");
            var excelState = new ExcelHandlers.ExcelState();
            excelState.DisableScreenUpdating();

            // Screen updating stays off across navigation, recount and zoom, so only the final
            // view gets drawn.
            WorksheetHelpers.NavigateToNextWorksheet();
            SetCurrentWorksheet();
            ZoomToPrintArea();

            excelState.RestoreScreenUpdating();
        }

        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Full screen previous worksheet");
            var excelState = new ExcelHandlers.ExcelState();
            excelState.DisableScreenUpdating();

            WorksheetHelpers.NavigateToPreviousWorksheet();
            SetCurrentWorksheet();
            ZoomToPrintArea();

            excelState.RestoreScreenUpdating();
        }
      

        private void CloseWindow_Click(object sender, RoutedEventArgs e)
        {
            // Must run before CloseToolbar. That method deletes whatever is still in
            // addedFreeformShapes, so the "keep" answer empties the list first.
            KeepOrDiscardAddedShapes();
            CloseToolbar();
        }

        private void KeepOrDiscardAddedShapes()
        {
            //If freeform shapes were added, ask to delete them or not
            if (addedFreeformShapes.Count > 0)
            {
                var keepChangesWindow = new Dialog(Notifications.KeepAddedShapes, Notifications.Yes, Notifications.No);
                var didSelectYes = keepChangesWindow.ShowDialog() == true;

                //User wants to keep changes - clean (release) shapes
                if (didSelectYes)
                {
                    //Release all of COM objects, but don't delete any shapes
                    CleanUpShapes(false);

                    //Empty the list of added shapes
                    addedFreeformShapes = new List<Shape>();
                }
                else //Delete added shapes
                {
                    //Delete shapes and release references
                    CleanUpShapes(true);
                }
            }
            else
            {
                //Delete any shapes and release references
                CleanUpShapes(true);
            }
        }

        public void CloseToolbar()
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Exit full screen");
            //Don't delete shapes before restoring their properties, because their defaults are attached to 'freeform' shape which gets deleted
            CleanUpShapes(true);
            RestoreShapeProperties();
            // Unsubscribing here stops shapes from being tracked after the toolbar has closed.
            AddinModule.CurrentInstance.ExcelEvents.CommandBarsUpdate -= ExcelEventsOnCommandBarsUpdate;
            AddinModule.CurrentInstance.ExcelApp.DisplayFullScreen = false;
            Close();
        }

        private void RestoreShapeProperties()
        {
            var drawingShape = GetDrawingShape();
            drawingShape.Line.ForeColor.RGB = LineForeColor;
            drawingShape.Line.BackColor.RGB = LineBackColor;
            drawingShape.Line.Weight = Weight;
            drawingShape.Line.Transparency = Transparency;
            drawingShape.Line.InsetPen = InsetPen;
            drawingShape.Fill.Visible = IsFillVisible;
            drawingShape.Fill.BackColor.RGB = FillBackColor;
            drawingShape.Fill.ForeColor.RGB = FillForeColor;
           
            //Make line & fill colors 'current' - otherwise, default formatting for diagrams will be similar to 'freeform'
            drawingShape.SetShapesDefaultProperties();
            drawingShape.Delete();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Sets current worksheet and also stores all shapes starting from new worksheet.
        /// </summary>
        public void SetCurrentWorksheet()
        {
            Workbook activeWorkbook = WorkbookHelpers.GetActiveWorkbook();
            Worksheet worksheet = WorksheetHelpers.GetActiveWorksheet();

            //Before navigating, clean all shapes
            CleanUpShapes(true);

            startingShapes = GetPresentShapes();
            addedFreeformShapes = new List<Shape>();

            int count = 0;
            int index = 0;

            // Chart sheets and hidden or very hidden sheets are skipped. That keeps the
            // "index/count" label matching the visible-sheet navigation.
            foreach (object x in activeWorkbook.Worksheets)
            {
                if (x is Worksheet && ((Worksheet)x).Visible == XlSheetVisibility.xlSheetVisible)
                {
                    count++;

                    // If there is no active worksheet, the comparison is false and index stays 0,
                    // which gives a label like "0/3".
                    if (((Worksheet)x).Index <= worksheet?.Index) 
                        index++;
                }

            }

            CurrentWorksheet.Text = index + "/" + count;
        }

        /// <summary>
        /// Release references to shapes and optionally delete some shapes. It doesn't necessarily have to delete shapes. Sometimes first we want to determine which shapes to delete, and then to delete them.
        /// </summary>
        /// <param name="shouldDeleteAddedShapes">Determine if last (newly) added shapes should be deleted.</param>
        private void CleanUpShapes(bool shouldDeleteAddedShapes)
        {
            
            // Shapes are released in finally, so the COM reference is dropped even when Delete
            // throws.
            foreach (Shape shape in addedFreeformShapes)
            {
                try
                {
                    if (shouldDeleteAddedShapes)
                        shape.Delete();
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    Helpers.Helpers.ReleaseComObject(shape);
                }
            }

            // Starting shapes are only released, never deleted. After this call both lists hold
            // released objects until they are replaced.
            foreach (Shape shape in startingShapes)
            {
                Helpers.Helpers.ReleaseComObject(shape);
            }
        }


        private static List<Shape> GetPresentShapes()
        {
            // Shapes are read only after edit mode is left.
            WorksheetHelpers.IfNeededExitEditMode();

            var worksheet = WorksheetHelpers.GetActiveWorksheet();
            var shapes = new List<Shape>();

            if (worksheet == null)
                return shapes;

            Microsoft.Office.Interop.Excel.Shapes wsShapes = null;
            try
            {
                wsShapes = worksheet.Shapes;
                // COM collections are 1-based, so the loop runs from 1 to Count inclusive. A shape
                // that fails to load is skipped and does not stop the scan.
                for (int i = 1; i <= wsShapes.Count; i++)
                {
                    Shape sh = null;
                    try
                    {
                        sh = wsShapes.Item(i);
                    }
                    catch (Exception)
                    {
                        Helpers.Helpers.ReleaseComObject(sh);
                        continue;
                    }

                    shapes.Add(sh);
                }
            }
            catch
            {
            }
            finally
            {
                Helpers.Helpers.ReleaseComObject(wsShapes);
            }
            
            return shapes;
        }

        private void PenButton_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Full screen pen click");

            var drawingShape = GetDrawingShape();
            // ToArgb packs the red component into the high-order bits, while Office RGB reads red
            // from the low byte. The value passed here is therefore not the plain blue named in
            // FromArgb.
            drawingShape.Line.ForeColor.RGB = System.Drawing.Color.FromArgb(0, 0, 255).ToArgb();
            drawingShape.Line.BackColor.RGB = System.Drawing.Color.FromArgb(0, 255, 100).ToArgb();
            drawingShape.Line.Weight = 1.5f;
            drawingShape.Line.Transparency = 0.0f;
            drawingShape.Line.InsetPen = MsoTriState.msoFalse;
            // With fill hidden, the freeform tool takes the line color as the drawing color.
            drawingShape.Fill.Visible = MsoTriState.msoFalse;

            //Make line & fill colors 'current' - otherwise, default formatting for diagrams will be similar to 'freeform'
            drawingShape.SetShapesDefaultProperties();

            drawingShape.Delete();

            //Click freeform tool 'drawing shape' on the 'Draw' ribbon tab
            //It will also set the colors (when fill is 'off' color that is set is 'line color')
            AddinModule.CurrentInstance.ExcelApp.CommandBars.FindControl(Type.Missing, 409, Type.Missing, Type.Missing).Execute();

        }

        private void Highlight_Click(object sender, RoutedEventArgs e)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Full screen highlight click");

            var drawingShape = GetDrawingShape();
            drawingShape.Line.ForeColor.RGB = System.Drawing.Color.FromArgb(0, 255, 255).ToArgb(); //Yellow
            drawingShape.Line.Weight = 10.0f;
            drawingShape.Line.Transparency = 0.4f;

            //When fill is not made not visible 'line color' becomes 'fill color'
            drawingShape.Fill.Visible = MsoTriState.msoFalse;

            //Make line & fill colors 'current' - otherwise, default formatting for diagrams will be similar to 'freeform'
            drawingShape.SetShapesDefaultProperties();

            drawingShape.Delete();

            //Click freeform tool 'drawing shape' on the 'Draw' ribbon tab
            //It will also set the colors (when fill is 'off' color that is set is 'line color')
            AddinModule.CurrentInstance.ExcelApp.CommandBars.FindControl(Type.Missing, 409, Type.Missing, Type.Missing).Execute();
        }

        private Shape GetDrawingShape()
        {
            // Only the shape's formatting defaults are used, so the one-segment curve at (100,100)
            // is never shown for long. Each caller deletes it.
            var freeformBuilder = WorksheetHelpers.GetActiveWorksheet().Shapes.BuildFreeform(MsoEditingType.msoEditingAuto, 100, 100);
            freeformBuilder.AddNodes(MsoSegmentType.msoSegmentCurve, MsoEditingType.msoEditingAuto, 100, 100);

            return freeformBuilder.ConvertToShape();
        }

        private static void ZoomToPrintArea()
        {
            var worksheet = WorksheetHelpers.GetActiveWorksheet();
            var printArea = worksheet?.PageSetup.PrintArea;

            // A sheet with no print area is left at its current zoom and scroll.
            if (!string.IsNullOrEmpty(printArea))
            {
                worksheet.Range[printArea].Select();
                AddinModule.CurrentInstance.ExcelApp.ActiveWindow.ScrollRow = worksheet.Range[printArea].Row;
                AddinModule.CurrentInstance.ExcelApp.ActiveWindow.ScrollColumn = worksheet.Range[printArea].Column;
                // Zoom = true fits the current selection, which is the print area, to the window.
                // Selecting the first cell afterwards removes the large highlight while the zoom
                // stays.
                AddinModule.CurrentInstance.ExcelApp.ActiveWindow.Zoom = true;

                worksheet.Range[printArea].Cells[1, 1].Select();
            }
        }

        private void ExcelEventsOnCommandBarsUpdate(object sender, EventArgs eventArgs)
        {
            //Skip if it's command bars update event for 'entering edit mode'
            if (WorksheetHelpers.IsExcelInEditModeCheckViaMenu())
                return;

            foreach (var shape in GetPresentShapes())
            {
                // Shapes that don't pass this test stay unreleased COM references.
                if (IsNewlyAddedFreeformShape(shape))
                    addedFreeformShapes.Add(shape);
            }
        }

        /// <summary>
        /// Checks that shape is freeform shape and it is not saved in starting or added freeform shapes.
        /// </summary>
        private bool IsNewlyAddedFreeformShape(Shape shape)
        {
            // msoShapeNotPrimitive marks freeforms, so other shapes added during the session are
            // not tracked.
            return shape.AutoShapeType == MsoAutoShapeType.msoShapeNotPrimitive &&
                   NotAlreadyIn(startingShapes, shape) && NotAlreadyIn(addedFreeformShapes, shape);
        }

        private bool NotAlreadyIn(List<Shape> shapes, Shape sh)
        {
            foreach (Shape shape in shapes)
            {
                try
                {
                    // Shapes are matched by name, because new interop wrappers for the same shape
                    // are different objects. A shape whose Name throws counts as absent.
                    if (shape.Name == sh.Name)
                        return false;
                }
                catch
                {
                }
            }
            return true;
        }

        #region Close Button Hover

        private void CloseWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            // Leaving edit mode on hover means the click that follows reaches Excel in a state
            // where shapes can be read and deleted.
            WorksheetHelpers.IfNeededExitEditMode();
            // This is the hover red. Mouse leave restores themeColorBrush.
            CloseWindow.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 17, 35));
        }

        private void CloseWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseWindow.Background = themeColorBrush;
        }

        /// <summary>
        ///     Checks if Excel is in edit mode and exits it (cell, chart, shape...)
        /// </summary>
        private void ExitEditMode_MouseEnter(object sender, MouseEventArgs e)
        {
            WorksheetHelpers.IfNeededExitEditMode();
        }

        #endregion

    }
}
