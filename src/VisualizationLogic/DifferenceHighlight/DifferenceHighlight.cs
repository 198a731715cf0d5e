/*
 * Models one difference highlight on a chart as a pair of end points, from and to, plus a KPI
 * meaning, a label mode and a position, and keeps a text copy of that state in a custom property.
 * A highlight can be built from given categories, from a saved property dictionary, as a copy of
 * another highlight, or as dynamic defaults taken from the chart. Each constructor holds off
 * saving until the fields are set and then writes the property. Editor combo changes replace or
 * update one point, switching it between category and dynamic kinds when the selected entry
 * requires it, and then rewrite the property.
 */
using MimeRo.VisualizationLogic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MimeRo.Constants;
using MimeRo.Helpers;
using MimeRo.Localizations;
using static MimeRo.DataParsing.VisualizationData.ChartDataHandlers.VisualizationData;


namespace MimeRo.VisualizationLogic.DifferenceHighlight
{
    using Constants = MimeRo.Constants.ChartConstant;
    using Forms = MimeRo.Localizations.Forms;

    public class DifferenceHighlight
    {
        /// <summary>
        /// Part of the custom property name, together with the chart id, and passed to the points,
        /// so it must stay the same between a save and a later ClearData.
        /// </summary>
        public int index;
        internal DifferenceHighlightPoint from;
        internal DifferenceHighlightPoint to;
        private Chart chart;
        private KpiMeaning kpiMeaning;
        private ShowDifferenceLabel showLabel;
        private int position;
        /// <summary>
        /// Each setter writes the property only while saveProperties is true, so assignments made
        /// inside constructors do not trigger a partial save.
        /// </summary>
        public KpiMeaning KpiMeaning { get { return kpiMeaning; } set { kpiMeaning = value; if (saveProperties) { SaveCustomProperties(); } } }
        /// <summary>
        /// Besides saving, a change here also asks the chart to redraw this highlight's labels; in
        /// the copy constructor the flag is false, so neither step runs there.
        /// </summary>
        public ShowDifferenceLabel ShowLabel { get { return showLabel; } set { showLabel = value; if (saveProperties) { SaveCustomProperties(); chart.UpdateDifferenceLabels(index); } } }
        public int Position { get { return position; } set { position = value; if (saveProperties) { SaveCustomProperties(); } } }
        /// <summary>
        /// Starts true so that setters used after construction persist their change; constructors
        /// set it false while filling fields.
        /// </summary>
        private bool saveProperties = true;

        /// <summary>
        /// Both points are category points that share this highlight's index, and the label mode
        /// starts as Relative, whatever the saved state was.
        /// </summary>
        public DifferenceHighlight(Chart chart, string fromCategory, string toCategory, int fromIndex, int toIndex, int index, int position)
        {
            saveProperties = false;
            this.chart = chart;
            kpiMeaning = chart.kpiMeaning;
            showLabel = ShowDifferenceLabel.Relative;
            this.from = new CategoryDifferencePoint(true, fromCategory, fromIndex, index);
            this.to = new CategoryDifferencePoint(false, toCategory, toIndex, index);
            saveProperties = true;
            this.index = index;
            this.position = position;
            SaveCustomProperties();
        }


        /// <summary>
        /// Any position given here is overwritten when fromProperties is true, because
        /// CreateFromProperties reads Position from the dictionary and defaults it to 1.
        /// </summary>
        public DifferenceHighlight(Chart chart, bool fromProperties, int index, int? position, System.Collections.Generic.Dictionary<string, string> properties = null)
        {
            saveProperties = false;
            this.chart = chart;
            this.index = index;
            if (position.HasValue)
            {
                this.position = position.Value;
            }
            if (fromProperties)
            {
                CreateFromProperties(properties);
            }
            else
            {
                CreateDefaultDifferenceHighlight(index);
            }
            saveProperties = true;
            SaveCustomProperties();
        }

        /// <summary>
        /// A missing key falls back to a default: Relative, PositiveIsGood, index 1 and position 1.
        /// A present value that is not a valid enum name or integer makes Enum.Parse or int.Parse
        /// throw. A null dictionary returns before anything is set.
        /// </summary>
        public void CreateFromProperties(System.Collections.Generic.Dictionary<string, string> properties)
        {
            if (properties == null) return;

            string value;

            properties.TryGetValue("ShowLabel", out value);
            if (value == null)
            {
                showLabel = ShowDifferenceLabel.Relative;
            }
            else
            {
                showLabel = (ShowDifferenceLabel)Enum.Parse(typeof(ShowDifferenceLabel), value);
            }

            properties.TryGetValue("KpiMeaning", out value);
            if (value == null)
            {
                kpiMeaning = KpiMeaning.PositiveIsGood;
            }
            else
            {
                kpiMeaning = (KpiMeaning)Enum.Parse(typeof(KpiMeaning), value);
            }


            // The index is replaced here before the points are built, so the points and the
            // property name use the saved index rather than the constructor argument.
            properties.TryGetValue("Index", out value);
            if (value == null)
            {
                index = 1;
            }
            else
            {
                index = int.Parse(value);
            }

            properties.TryGetValue("Position", out value);
            if (value == null)
            {
                position = 1;
            }
            else
            {
                position = int.Parse(value);
            }

            // The chart prefix and the from/to flag let CreatePoint pick this point's own entries
            // out of the shared dictionary.
            from = DifferenceHighlightPoint.CreatePoint(properties, chart.chartPrefix, true, index);
            to = DifferenceHighlightPoint.CreatePoint(properties, chart.chartPrefix, false, index);
            SaveCustomProperties();
        }

        /// <summary>
        /// Builds dynamic points rather than category points and lets each of them take its
        /// starting values from the chart.
        /// </summary>
        private void CreateDefaultDifferenceHighlight(int index)
        {
            this.showLabel = ShowDifferenceLabel.Relative;
            this.kpiMeaning = chart.kpiMeaning;
            from = new DynamicDifferenceHighlightPoint(true, index);
            to = new DynamicDifferenceHighlightPoint(false, index);
            ((DynamicDifferenceHighlightPoint)from).SetDefaultValues(chart);
            ((DynamicDifferenceHighlightPoint)to).SetDefaultValues(chart);

        }

        internal DifferenceHighlight(Chart chart, DifferenceHighlight dh)
        {
            saveProperties = false;
            this.chart = chart;
            // index is taken from the source first, so the copied points and the property name use it.
            this.index = dh.index;
            this.position = dh.position;
            from = dh.from.Copy(index);
            to = dh.to.Copy(index);
            this.ShowLabel = dh.ShowLabel;
            this.KpiMeaning = dh.KpiMeaning;
            saveProperties = true;
            SaveCustomProperties();
        }

        /// <summary>
        /// A highlight counts as usable only when both end points report themselves as valid.
        /// </summary>
        internal bool IsValid()
        {
            return from.IsValid() && to.IsValid();
        }

        internal void AddNames(int index)
        {
            from.AddNames(chart, index);
            to.AddNames(chart, index);
        }

        internal List<DifferenceComboEntry> GetFromCategoriesComboList()
        {
            return GetCategoriesComboList(false);
        }

        /// <summary>
        /// The Corresponding option is offered in the to list only when the from point is dynamic;
        /// the from list never gets it.
        /// </summary>
        internal List<DifferenceComboEntry> GetToCategoriesComboList()
        {
            return GetCategoriesComboList(from is DynamicDifferenceHighlightPoint);
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.Append("KpiMeaning:" + this.KpiMeaning);
            text.Append(" ShowLabel:" + this.ShowLabel);
            text.Append(from);
            text.Append(to);
            text.Append(" Index:" + this.index);
            text.Append(" Position:" + this.position);
            return text.ToString();
        }

        /// <summary>
        /// The order is fixed: First, Last and NextToLast, then Min and Max, then Corresponding,
        /// then one entry per chart category. For example, on a chart that is not plus/minus, with
        /// categories Jan and Feb and a dynamic from point, the to list holds eight entries, with
        /// Jan at index 6.
        /// </summary>
        private List<DifferenceComboEntry> GetCategoriesComboList(bool addCorrespondingOption)
        {
            var list = new System.Collections.Generic.List<DifferenceComboEntry>
            {
                new DifferenceComboEntry(Forms.First, Constants.DifferenceType.First),
                new DifferenceComboEntry(Forms.Last,  Constants.DifferenceType.Last),
                new DifferenceComboEntry(Forms.NextToLast,  Constants.DifferenceType.NextToLast)
            };

            if (!(PlusMinusChart()))
            {
                // Min / Max is not applicable for Plus/Minus charts
                list.Add(new DifferenceComboEntry(Forms.Min, Constants.DifferenceType.Min));
                list.Add(new DifferenceComboEntry(Forms.Max,  Constants.DifferenceType.Max));
            }
            if (addCorrespondingOption)
            {
                list.Add(new DifferenceComboEntry(Forms.Corresponding,  Constants.DifferenceType.Corresponding));
            }

            // Category entries carry the Category type, which is what switches a dynamic point to
            // a category point in HandleCategoryComboChange.
            var categoriesList = ChartHelpers.GetChartCategoriesList(chart);
            list.AddRange(categoriesList.Select<object, DifferenceComboEntry>(category =>  new DifferenceComboEntry(category, Constants.DifferenceType.Category)));
            return list;
        }

        private bool PlusMinusChart()
        {
            return ChartHelpers.IsPlusMinusChart(chart) || ChartHelpers.IsPlusMinusDotChart(chart) || ChartHelpers.IsVarianceAreaPlusMinusChart(chart);
        }

        internal int GetFromIndex(List<DifferenceComboEntry> items)
        {
            return from.GetSelectedIndex(items);
        }

        internal int GetToIndex(List<DifferenceComboEntry> items)
        {
            return to.GetSelectedIndex(items);
        }

        internal DifferenceHighlight Copy(Chart newChart)
        {
            return new DifferenceHighlight(newChart, this);
        }

        /// <summary>
        /// Saves after the change, so the property reflects the new or converted point.
        /// </summary>
        internal void HandleCategoryComboChange(DifferenceComboEntry selectedEntry, IEnumerable<DifferenceComboEntry> items, bool isFromCombo, int index)
        {
            HandleCategoryComboChange(selectedEntry, items, isFromCombo, isFromCombo ? from : to, index);
            SaveCustomProperties();
        }

        /// <summary>
        /// If the selected entry needs the other kind of point, the field is replaced by a
        /// converted point first. The update steps below then act on the field, not on the point
        /// parameter, which may no longer be the one in use.
        /// </summary>
        private void HandleCategoryComboChange(DifferenceComboEntry selectedEntry, IEnumerable<DifferenceComboEntry> items, bool isFromCombo, DifferenceHighlightPoint point, int index)
        {
            var tag = selectedEntry.differenceType;
            if (ShouldChangeFromDynamicToCategories(point, tag))
            {   // category selected from a dynamic type
                if (isFromCombo)
                {
                    from = ((DynamicDifferenceHighlightPoint)point).CreateCategoryDifferenceHighlightPoint(isFromCombo, selectedEntry, index);
                }
                else
                {
                    to = ((DynamicDifferenceHighlightPoint)point).CreateCategoryDifferenceHighlightPoint(isFromCombo, selectedEntry, index);
                }
            }
            else if (ShouldChangeFromCategoriesToDynamic(point, tag))
            {   // dynamic type selected from a category combo
                if (isFromCombo)
                {
                    from = ((CategoryDifferencePoint)point).CreateDynamicDifferenceHighlightPoint(isFromCombo, selectedEntry, index);
                }
                else
                {
                    to = ((CategoryDifferencePoint)point).CreateDynamicDifferenceHighlightPoint(isFromCombo, selectedEntry, index);
                }
            }

            // Names are rebuilt after the selection so that any text shown for the point matches
            // the new choice.
            if (isFromCombo)
            {
                from.HandleCategoryComboChange(selectedEntry, items);
                from.AddNames(chart, index);
            }
            else
            {
                to.HandleCategoryComboChange(selectedEntry, items);
                to.AddNames(chart, index);
            }
        }

        private static bool ShouldChangeFromCategoriesToDynamic(DifferenceHighlightPoint point, Constants.DifferenceType tag)
        {
            return tag != Constants.DifferenceType.Category && point is CategoryDifferencePoint;
        }

        private static bool ShouldChangeFromDynamicToCategories(DifferenceHighlightPoint point, Constants.DifferenceType tag)
        {
            return tag == Constants.DifferenceType.Category && point is DynamicDifferenceHighlightPoint;
        }

        internal void HandleDifferenceScenarioChange(bool isFromScenario, ComboBox fromScenarioCombobox, ComboBox toScenarioCombobox)
        {
            HandleDifferenceScenarioChange(isFromScenario ? from : to, isFromScenario ? fromScenarioCombobox : toScenarioCombobox);
            SaveCustomProperties();
        }

        /// <summary>
        /// The selected item is read as a WPF ComboBoxItem whose Tag holds the scenario. Any other
        /// item type leaves the point unchanged, although the caller still saves.
        /// </summary>
        private void HandleDifferenceScenarioChange(DifferenceHighlightPoint point, ComboBox comboBox)
        {
            var item = comboBox.SelectedItem as System.Windows.Controls.ComboBoxItem;
            if (item != null)
            {
                point.differenceScenario = (Constants.Scenario)item.Tag;
                // The first series column whose scenario matches gives the data column; if none
                // matches, the point keeps its previous data column.
                foreach (PresentChartData columnData in chart.data.GetSeriesColumns(chart))
                {
                    if (columnData.column.scenario == point.differenceScenario)
                    {
                        point.dataColumn = columnData.dataColumn;
                        break;
                    }
                }
                point.AddNames(chart, index);
            }
        }

        /// <summary>
        /// True only when the chart uses base and comparison columns and exactly one end uses the
        /// base column. If both ends are on the base column, or neither is, the result is false.
        /// </summary>
        internal bool ShouldInvertDifferenceCalculation()
        {
            return ChartHelpers.IsUsingBaseAndComparisonColumns(chart) && (FromComparisonToBase() || FromBaseToComparision());
        }

        private bool FromComparisonToBase()
        {
            return from.dataColumn != Constants.DataColumn.BaseColumn && to.dataColumn == Constants.DataColumn.BaseColumn;
        }

        private bool FromBaseToComparision()
        {
            return from.dataColumn == Constants.DataColumn.BaseColumn && to.dataColumn != Constants.DataColumn.BaseColumn;
        }

        /// <summary>
        /// The stored value is the ToString text, so a field that ToString leaves out is not kept
        /// in the property.
        /// </summary>
        public void SaveCustomProperties()
        {
            CustomPropertiesHelpers.AddCustomProperty(GetCustomPropertyName(), ToString());
        }

        /// <summary>
        /// For example, chart id 3 and index 2 give the name "DH3_2".
        /// </summary>
        private string GetCustomPropertyName()
        {
            return string.Format("DH{0}_{1}", chart.id, index);
        }

        /// <summary>
        /// Deletes the property under the current index, so it only matches what
        /// SaveCustomProperties last wrote if the index has not changed since.
        /// </summary>
        internal void ClearData()
        {
            CustomPropertiesHelpers.DeleteCustomProperty(GetCustomPropertyName());
        }
    }
}
