/*
 * Copies an Excel selection to the clipboard and pastes it as a picture onto a new blank slide in
 * the PowerPoint presentation held on the add-in's shared instance, then brings PowerPoint to the
 * front. Export picks a path by the runtime type: ranges and charts are pasted as enhanced
 * metafiles, linked when requested, and other shapes are copied as screen pictures unless links
 * were requested, in which case a message is shown. GetSlide creates the application or
 * presentation on demand and sets the slide size before each paste. ResizeToFitIfNeeded then
 * shrinks a pasted shape wider than the layout. Exceptions raised inside Export are logged, not
 * rethrown.
 */
using System;
using MimeRo.Forms;
using MimeRo.Helpers;
using Microsoft.Office.Interop.Excel;
using MsoTriState = Microsoft.Office.Core.MsoTriState;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace MimeRo.Exporting
{
    internal class PowerPointExporter : IExport
    {
        /// <summary>
        /// When true, ranges and charts paste as links, linked ranges get their width from Excel,
        /// and other shapes are refused.
        /// </summary>
        private readonly bool withLinks;
        private readonly SlideSize slideSize;

        public PowerPointExporter(bool withLinks, SlideSize slideSize)
        {
            this.withLinks = withLinks;
            this.slideSize = slideSize;
        }

        /// <summary>
        /// Because shape is dynamic, the switch matches its runtime type, and the default case
        /// needs an object with a CopyPicture method.
        /// </summary>
        public void Export(dynamic shape)
        {
            try
            {
                switch (shape)
                {
                    case Range range:
                    {
                        var sheet = WorksheetHelpers.GetActiveWorksheet();
                        string printArea = sheet.PageSetup.PrintArea;
                        Range rg = (Range)shape;

                        // A single selected cell on a sheet with a print area exports the whole
                        // print area, so one clicked cell with print area A1:F20 pastes A1:F20;
                        // otherwise the selection itself is exported.
                        if (rg.Count == 1 && !string.IsNullOrEmpty(printArea))
                        {
                            Range r = sheet.Range[printArea];
                            if (r != null)
                            {
                                r.Copy();
                                PasteTheCopiedShapeAsMetafilePicture(r);
                            }
                        }
                        else
                        {
                            rg.Copy();
                            PasteTheCopiedShapeAsMetafilePicture(rg);
                        }
                        break;
                    }
                    case Chart chart:
                        // The chart's parent object is copied rather than the chart, and no range
                        // is passed on, so a linked chart keeps its pasted width.
                        chart.Parent.Copy();

                        PasteTheCopiedShapeAsMetafilePicture();
                        break;
                    default:
                        if (!withLinks)
                        {
                            // The shape is copied as it looks on screen and pasted with the
                            // default data type, never linked.
                            shape.CopyPicture(XlPictureAppearance.xlScreen, XlCopyPictureFormat.xlPicture);
                            var slide = GetSlide();
                            var sr = slide.Shapes.PasteSpecial(PowerPoint.PpPasteDataType.ppPasteDefault, MsoTriState.msoFalse);
                            ResizeToFitIfNeeded(slide, sr);
                            slide.Select();
                            AddinModule.CurrentInstance.powerPointApp.Activate();
                        }
                        else
                        {
                            new MessageBox("Exporting of groups with links to PowerPoint currently not supported. Please select a chart or a range!", null).ShowDialog();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// The range, when given, lets a linked picture take its width from the source range.
        /// </summary>
        private void PasteTheCopiedShapeAsMetafilePicture(Range range = null)
        {
            var slide = GetSlide();
            // Link msoTrue pastes a metafile tied back to the copied Excel source instead of a
            // static picture.
            var sr = withLinks ?
                slide.Shapes.PasteSpecial(PowerPoint.PpPasteDataType.ppPasteEnhancedMetafile, MsoTriState.msoFalse, Link: MsoTriState.msoTrue) :
                slide.Shapes.PasteSpecial(PowerPoint.PpPasteDataType.ppPasteEnhancedMetafile, MsoTriState.msoFalse);

            ResizeToFitIfNeeded(slide, sr, range);

            slide.Select();
            AddinModule.CurrentInstance.powerPointApp.Activate();
        }

        private void ResizeToFitIfNeeded(PowerPoint.Slide slide, PowerPoint.ShapeRange sr, Range range = null)
        {
            // Only the first pasted shape is adjusted; ShapeRange indexing starts at 1.
            var shape = sr[1];

            if (withLinks && range != null)
            {
                // Converts the range width from points to pixels with the horizontal DPI: at 96
                // dpi a 144-point range becomes 192 wide, before the slide-width check below.
                shape.Width = (float)(range.Width * AddinModule.CurrentInstance.dpiX / 72.0);
            }

            // Oversized shapes are clamped to the layout width and moved to the top-left corner;
            // narrower shapes keep their pasted position.
            if (shape.Width > slide.CustomLayout.Width)
            {
                shape.Width = slide.CustomLayout.Width;
                shape.Left = 0;
                shape.Top = 0;
            }
        }

        /// <summary>
        /// Returns a new blank slide: slide 1 of a new presentation when the application or
        /// presentation is missing, else appended after the last slide.
        /// </summary>
        private PowerPoint.Slide GetSlide()
        {
            PowerPoint.Slide existingSlide;
            try
            {
                if (AddinModule.CurrentInstance.powerPointApp == null)
                {
                    AddinModule.CurrentInstance.powerPointApp = new PowerPoint.Application();
                    AddinModule.CurrentInstance.powerPointPresentation = AddinModule.CurrentInstance.powerPointApp.Presentations.Add(MsoTriState.msoTrue);
                    existingSlide = AddinModule.CurrentInstance.powerPointPresentation.Slides.Add(1, PowerPoint.PpSlideLayout.ppLayoutBlank);
                }
                else if (AddinModule.CurrentInstance.powerPointPresentation == null)
                {
                    AddinModule.CurrentInstance.powerPointPresentation = AddinModule.CurrentInstance.powerPointApp.Presentations.Add(MsoTriState.msoTrue);
                    existingSlide = AddinModule.CurrentInstance.powerPointPresentation.Slides.Add(1, PowerPoint.PpSlideLayout.ppLayoutBlank);
                }
                else
                {
                    existingSlide = AddinModule.CurrentInstance.powerPointPresentation.Slides.Add(AddinModule.CurrentInstance.powerPointPresentation.Slides.Count + 1,
                        PowerPoint.PpSlideLayout.ppLayoutBlank);
                }
            }
            catch (Exception ex)
            {
                // Any failure in the block above is handled by creating a new application and
                // presentation, replacing the cached references.
                AddinModule.CurrentInstance.powerPointApp = new PowerPoint.Application();
                AddinModule.CurrentInstance.powerPointPresentation = AddinModule.CurrentInstance.powerPointApp.Presentations.Add
                    (MsoTriState.msoTrue);
                existingSlide = AddinModule.CurrentInstance.powerPointPresentation.Slides.Add(1, PowerPoint.PpSlideLayout.ppLayoutBlank);

                LogHelper.Write(Logging.DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }

            // The size applies to the whole presentation and is set on every call, so an export
            // with another setting resizes earlier slides too; unknown values fall back to
            // standard.
            switch (slideSize)
            {
                case SlideSize.Standard:
                    AddinModule.CurrentInstance.powerPointPresentation.PageSetup.SlideSize = PowerPoint.PpSlideSizeType.ppSlideSizeOnScreen;
                    break;
                case SlideSize.Widescreen:
                    AddinModule.CurrentInstance.powerPointPresentation.PageSetup.SlideSize = PowerPoint.PpSlideSizeType.ppSlideSizeOnScreen16x9;
                    break;
                default:
                    AddinModule.CurrentInstance.powerPointPresentation.PageSetup.SlideSize = PowerPoint.PpSlideSizeType.ppSlideSizeOnScreen;
                    break;
            }

            return existingSlide;
        }
    }
}
