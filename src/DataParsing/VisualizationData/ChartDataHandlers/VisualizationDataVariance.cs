/*
 * Places the present scenario series (actual, forecast, previous year, target) into a base column
 * and up to three comparison columns, chosen by columns per chart and whether arrows are drawn.
 * SetData runs one placement routine and then SaveData under the id. UseSemanticAxis is read from
 * the properties dictionary, switched on when the chosen base has an alias header, and written out
 * by ToString.
 */
using System.Collections.Generic;
using MimeRo.VisualizationLogic;

namespace MimeRo.DataParsing.VisualizationData.ChartDataHandlers
{
    internal class VisualizationDataVariance : VisualizationData
    {
        /// <summary>
        /// Left at false by the value-based constructor; the placement routines only ever set it to
        /// true.
        /// </summary>
        public bool UseSemanticAxis;

        public VisualizationDataVariance(int columnsPerChart, VisualizationDataOrganizer.CategoriesLocation orientation, bool dateCategories, ChartOptions chartoptions)
            : base(columnsPerChart, orientation, dateCategories, chartoptions)
        {
        }

        public VisualizationDataVariance(Dictionary<string, string> properties)
            : base(properties)
        {
            string useSemanticAxis;
            properties.TryGetValue("UseSemanticAxis", out useSemanticAxis);
            // A missing entry means true; a present one goes through bool.Parse, which throws
            // FormatException unless the text is True or False.
            if (useSemanticAxis == null)
            {
                UseSemanticAxis = true;
                return;
            }
            UseSemanticAxis = bool.Parse(useSemanticAxis);
        }

        /// <summary>
        /// Values 1 to 3 each have a routine and 4 has one only with MultiplesWithArrows; any other
        /// case places nothing but still calls SaveData.
        /// </summary>
        public override void SetData(int id)
        {
            switch (columnsPerChart)
            {
                case 1:
                    SetOneColumnVarianceData();
                    break;
                case 2:
                    SetTwoColumnsVarianceData();
                    break;
                case 3:
                    if (chartOptions == ChartOptions.MultiplesWithArrows)
                    {
                        SetThreeColumnDataWithArrows();
                    }
                    else
                    {
                        SetThreeColumnVarianceData();
                    }
                    break;
                case 4:
                    if (chartOptions == ChartOptions.MultiplesWithArrows)
                    {
                        SetFourColumnDataWithArrows();
                    }
                    break;
            }
            SaveData(id);
        }

        private void SetOneColumnVarianceData()
        {
            ComparisonColumn1 = GetNonNullScenario();
        }

        /// <summary>
        /// Target is the preferred base, compared with actual or else forecast. Without target,
        /// actual is compared with previous year or else forecast. Example: actual and previous
        /// year only gives actual against previous year.
        /// </summary>
        private void SetTwoColumnsVarianceData()
        {
            if (target != null)
            {
                BaseColumn = target;
                if (actual != null)
                {
                    ComparisonColumn1 = actual;
                }
                else if (forecast != null)
                {
                    ComparisonColumn1 = forecast;
                }
                else
                {
                    // Target alone is compared with previous year.
                    ComparisonColumn1 = target;
                    BaseColumn = previousYear;
                }
            }
            else if (actual != null)
            {
                if (previousYear != null)
                {
                    ComparisonColumn1 = actual;
                    BaseColumn = previousYear;
                }
                else if (forecast != null)
                {
                    ComparisonColumn1 = actual;
                    BaseColumn = forecast;
                }
            }
            else
            {
                ComparisonColumn1 = forecast;
                BaseColumn = previousYear;
            }

            // This only switches UseSemanticAxis on, never off.
            if (BaseColumn.HasAliasHeader)
            {
                UseSemanticAxis = true;
            }
        }

        /// <summary>
        /// Target stays the base only when actual and forecast are both present; otherwise previous
        /// year becomes the base, and target, if present, moves to the second slot. Example: target
        /// and actual only gives actual and target against previous year.
        /// </summary>
        private void SetThreeColumnVarianceData()
        {
            if (target != null)
            {
                BaseColumn = target;
                if (actual != null)
                {
                    ComparisonColumn1 = actual;
                    if (forecast != null)
                    {
                        ComparisonColumn2 = forecast;
                    }
                    else
                    {
                        BaseColumn = previousYear;
                        ComparisonColumn1 = actual;
                        ComparisonColumn2 = target;
                    }
                }
                else
                {
                    BaseColumn = previousYear;
                    ComparisonColumn1 = forecast;
                    ComparisonColumn2 = target;
                }
            }
            else
            {
                ComparisonColumn1 = actual;
                ComparisonColumn2 = forecast;
                BaseColumn = previousYear;
            }

            if (BaseColumn.HasAliasHeader)
            {
                UseSemanticAxis = true;
            }
        }

        /// <summary>
        /// With arrows, target stays the base when actual exists, with forecast or else previous
        /// year in the second slot. Without actual, forecast becomes the base against target and
        /// previous year; without target, forecast is the base against actual and previous year.
        /// </summary>
        private void SetThreeColumnDataWithArrows()
        {
            if (target != null)
            {
                BaseColumn = target;
                if (actual != null)
                {
                    ComparisonColumn1 = actual;
                    if (forecast != null)
                    {
                        ComparisonColumn2 = forecast;
                    }
                    else
                    {
                        ComparisonColumn2 = previousYear;
                    }
                }
                else
                {
                    BaseColumn = forecast;
                    ComparisonColumn1 = target;
                    ComparisonColumn2 = previousYear;
                }
            }
            else
            {
                ComparisonColumn1 = actual;
                ComparisonColumn2 = previousYear;
                BaseColumn = forecast;
            }

            if (BaseColumn.HasAliasHeader)
            {
                UseSemanticAxis = true;
            }
        }

        /// <summary>
        /// Fixed placement: actual, forecast and previous year against target.
        /// </summary>
        private void SetFourColumnDataWithArrows()
        {
            ComparisonColumn1 = actual;
            ComparisonColumn2 = forecast;
            ComparisonColumn3 = previousYear;
            BaseColumn = target;

            if (BaseColumn.HasAliasHeader)
            {
                UseSemanticAxis = true;
            }
        }

        /// <summary>
        /// Joins the base text and UseSemanticAxis:True or False with one space.
        /// </summary>
        public override string ToString()
        {
            List<string> propertyList = new List<string>();
            propertyList.Add(base.ToString());

            propertyList.Add(string.Format("UseSemanticAxis:{0}", UseSemanticAxis));

            return string.Join(" ", propertyList);
        }
    }
}
