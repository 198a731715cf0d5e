/*
 * Builds WPF double animations with given or fixed timings, finds a screen point just above a
 * chart's top centre, and returns the first word of Excel's user name, or an empty string when it
 * is missing or unreadable.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using Microsoft.Office.Interop.Excel;
using MimeRo.Helpers;
using MimeRo.Logging;
using MimeRo.VisualizationLogic;

namespace MimeRo.GettingStarted
{
    class AnimationHelpers
    {
        /// <summary>
        /// Animates from 0 to 1; both arguments are seconds, so (0.5, 1) runs from 1 s to 1.5 s.
        /// </summary>
        public static AnimationTimeline GetFadeInAnimation(double duration, double beginTime)
        {
            return new DoubleAnimation
            {
                From = 0.0,
                To = 1.0,
                Duration = new Duration(TimeSpan.FromSeconds(duration)),
                BeginTime = TimeSpan.FromSeconds(beginTime)
            };
        }

        public static AnimationTimeline GetWidthExpandingAnimation(int startingWidth, int endingWidth, double duration, double beginTime)
        {
            return new DoubleAnimation
            {
                From = startingWidth,
                To = endingWidth,
                Duration = new Duration(TimeSpan.FromSeconds(duration)),
                BeginTime = TimeSpan.FromSeconds(beginTime)
            };
        }

        /// <summary>
        /// Timing is fixed at a 0.6 s delay and a 0.8 s run; start 400 with height 120 animates
        /// from 400 to 280.
        /// </summary>
        public static DoubleAnimation GetHeightExpandingAnimation(double start, double height)
        {
            return new DoubleAnimation
            {
                From = start,   // "start" is the top of the of the large chart
                To = start - height, // exactly where we need the labels (where the height is calculated)
                Duration = new Duration(TimeSpan.FromSeconds( 0.8 )),
                BeginTime = TimeSpan.FromSeconds( 0.6 )
            };
        }

        /// <summary>
        /// Takes the bounding box's horizontal centre and top edge, converts them from points to
        /// screen pixels, then shifts 35 px left and height px up, clamping both at 0; pixel (300,
        /// 200) with height 50 gives Left 265, Top 150.
        /// </summary>
        public static Forms.Position GetMiddleOfChartPosition(VisualizationLogic.Chart chart, double height)
        {
            var chartBbox = chart.GetBoundingBox();

            // the position is in screen pixels
            var chartPositionInPixels = Forms.DpiHelpers.PointsToScreenPixels(chartBbox.Left + chartBbox.Width / 2, chartBbox.Top); 

            return new Forms.Position
            {
                Left = Math.Max(0, chartPositionInPixels.Left - 35),
                Top = (int)Math.Max(0, chartPositionInPixels.Top - height)
            };
        }

        public static string GetOfficeName()
        {
            _Application application = AddinModule.CurrentInstance.ExcelApp;

            try
            {
                var userName = application.UserName;
                if (string.IsNullOrEmpty(userName))
                {
                    return string.Empty;
                }
                // Only the text before the first space is kept, so "A B" gives "A"; a name that
                // starts with a space yields an empty string.
                if (userName.Contains(" "))
                {
                    return userName.Split(' ')[0];
                }
                return userName;
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Problem with office name." + Helpers.Helpers.FormatExceptionMessage(ex));
                return string.Empty;
            }
        } 

    }
}
