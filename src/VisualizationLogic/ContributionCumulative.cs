/*
 * Holds a minimum, a maximum and a boolean flag as plain settable properties, with no logic of its
 * own.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using MimeRo.VisualizationLogic;
using System.Windows;

namespace MimeRo.VisualizationLogic
{
    internal class ContributionCumulative
    {
        /// <summary>
        /// Nothing here keeps Min at or below Max.
        /// </summary>
        public double Min
        {
            get;
            set;
        }
        public double Max
        {
            get;
            set;
        }
        public bool IsBaseValueMax
        {
            get;
            set;
        }
    }
}
