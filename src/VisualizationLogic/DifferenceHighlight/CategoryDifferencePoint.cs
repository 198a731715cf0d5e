/*
 * Represents one end of a difference highlight pinned to a chart category, identified by the
 * category text plus a 1-based occurrence number so that repeated labels stay distinct. A point is
 * built directly, from worksheet named ranges, or as an empty target for Copy. Combo selections
 * update category and index. AddNames writes them back to worksheet names, and GetSelectedIndex
 * maps them to a combo position. CreateDynamicDifferenceHighlightPoint provides the switch to the
 * dynamic point kind.
 */
using System;
using MimeRo.Helpers;


namespace MimeRo.VisualizationLogic.DifferenceHighlight
{
    using Constants = MimeRo.Constants.ChartConstant;

    internal class CategoryDifferencePoint : DifferenceHighlightPoint
    {
        /// <summary>
        /// Leaves category null and index 0, so IsValid stays false until Copy's initializer or a
        /// combo change fills them.
        /// </summary>
        public CategoryDifferencePoint(bool isFrom, int number)
            : base(isFrom, number)
        {
            this.differenceScenario = MimeRo.Constants.ChartConstant.Scenario.None;
        }

        public CategoryDifferencePoint(bool isFrom, string category, int index, int number)
            : base(isFrom, number)
        {
            this.category = category;
            this.index = index;
            this.differenceScenario = MimeRo.Constants.ChartConstant.Scenario.None;
        }

        /// <summary>
        /// Restores a saved point from worksheet names built from chartPrefix plus the numbered
        /// stems the base constructor prepared; when the stored index text does not parse, TryParse
        /// sets index to 0.
        /// </summary>
        public CategoryDifferencePoint(bool isFrom, string chartPrefix, int number)
            : this(isFrom, number)
        {
            this.type = MimeRo.Constants.ChartConstant.DifferenceType.Category;
            this.category = Convert.ToString(WorksheetHelpers.GetValuesFromNamedRange(chartPrefix, CategoryName));
            int.TryParse(Convert.ToString(WorksheetHelpers.GetValueFromNamedRange(chartPrefix, IndexName)), out index);
        }

        internal override void AddNames(Chart chart, int number)
        {
            WorksheetHelpers.AddNameToActiveWorksheet(chart.name + CategoryName, GetCategoryValue(), true);
            WorksheetHelpers.AddNameToActiveWorksheet(chart.name + IndexName, index.ToString(), false);
            WorksheetHelpers.AddNameToActiveWorksheet(chart.name + DataColumnName, ((int)dataColumn).ToString(), false);
            // The calculated index is a DifferenceCalculatedIndex worksheet function over the
            // chart's values column, its categories column and the category and index names, so
            // the combo position is worked out in the sheet from these stored names.
            var fields = new System.Collections.Generic.List<string> { chart.GetDifferenceHighlightValuesColumn(), chart.chartPrefix + "CategoriesColumn", chart.chartPrefix + CategoryName, chart.chartPrefix + IndexName };
            WorksheetHelpers.AddUdfNameOnActiveWorksheet(chart.name + CalculatedIndexName, "DifferenceCalculatedIndex", fields, "");
        }

        /// <summary>
        /// Produces formula text for the category name. Null becomes the quoted text #NA, which
        /// GetSelectedIndex recognises. Text that DateTime.TryParse accepts becomes its OLE
        /// Automation date serial number. Anything else is wrapped in double quotes, so Sales
        /// becomes "Sales".
        /// </summary>
        private string GetCategoryValue()
        {
            if (category == null)
            {
                return "\"#NA\"";
            }
            DateTime dateValue;
            if (DateTime.TryParse(category, out dateValue))
            {
                return dateValue.ToOADate().ToString();
            }
            return "\"" + category + "\"";
        }

        /// <summary>
        /// Keeps this point's own isFrom, scenario and data column, takes the type from the chosen
        /// entry, and leaves category and index unset on the new dynamic point.
        /// </summary>
        internal DifferenceHighlightPoint CreateDynamicDifferenceHighlightPoint(bool isFromCombo, DifferenceComboEntry entry, int number)
        {
            return new DynamicDifferenceHighlightPoint(isFrom, number)
            {
                differenceScenario = this.differenceScenario,
                type = entry.differenceType,
                dataColumn = dataColumn
            };
        }

        internal override void HandleCategoryComboChange(DifferenceComboEntry selectedEntry, System.Collections.Generic.IEnumerable<DifferenceComboEntry> items)
        {
            var categoryEntries = GetCategoryEntries(items);
            // A string value is a category label. Index becomes the label's occurrence count among
            // category entries up to and including the selected entry, so for categories A, B, A,
            // choosing the second A gives index 2. The stop test compares references, so if
            // selectedEntry is not in items, every match is counted.
            if (selectedEntry.value is string)
            {
                this.category = selectedEntry.value?.ToString();
                int indexCounter = 0;
                foreach (var entry in categoryEntries)
                {
                    if (entry.differenceType == Constants.DifferenceType.Category)
                    {
                        if ((entry?.value?.ToString()) == this.category)
                        {
                            indexCounter++;
                        }
                    }
                    if (selectedEntry == entry)
                    {
                        break;
                    }
                }
                this.index = indexCounter;
            }
            else
            {
                // A non-string value is taken as an index; text that isn't an integer leaves index
                // unchanged, and category is kept as it was.
                int index;
                if (int.TryParse(selectedEntry.value.ToString(), out index))
                {
                    this.index = index;
                }
            }
        }

        /// <summary>
        /// Drops null entries and dynamic entries and keeps the original order.
        /// </summary>
        private static System.Collections.Generic.List<DifferenceComboEntry> GetCategoryEntries(System.Collections.Generic.IEnumerable<DifferenceComboEntry> items)
        {
            var categoryEntries = new System.Collections.Generic.List<DifferenceComboEntry>();
            foreach (var entry in items)
            {
                if (entry != null && entry.differenceType == Constants.DifferenceType.Category)
                {
                    categoryEntries.Add(entry);
                }
            }
            return categoryEntries;
        }

        /// <summary>
        /// A point with no real category (null, or the #NA text GetCategoryValue writes for null)
        /// is found by its index; otherwise by category occurrence.
        /// </summary>
        internal override int GetSelectedIndex(System.Collections.Generic.List<DifferenceComboEntry> items)
        {
            if (category == null || category == "#NA")
            {
                return GetSelectedIndexFromIndex(items);
            }
            return GetSelectedIndexFromCategory(items);
        }

        /// <summary>
        /// Compares the index's text with each entry's value text; with no match it returns 0, the
        /// First entry, which GetCategoriesComboList always places first.
        /// </summary>
        private int GetSelectedIndexFromIndex(System.Collections.Generic.List<DifferenceComboEntry> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i]?.value?.ToString() == index.ToString())
                {
                    return i;
                }
            }
            return 0;
        }

        private int GetSelectedIndexFromCategory(System.Collections.Generic.List<DifferenceComboEntry> items)
        {
            // Walks the full list, counting entries whose text equals category, and returns the
            // position where the count reaches index. With First, Last, NextToLast, Min, Max
            // followed by categories A, B, A, category A with index 2 returns 7. An index of 0
            // matches at once and returns 0.
            int count = 0;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (item != null && item.differenceType == Constants.DifferenceType.Category)
                {
                    if ((item?.value?.ToString()) == this.category)
                    {
                        count++;
                    }
                }
                if (count == index)
                {
                    return i;
                }
            }
            // fall back to the .First choice
            return 0;
        }

        /// <summary>
        /// Copies category, index, type and scenario into a point renumbered by number; dataColumn
        /// is not among the copied fields, so it keeps the base constructor's None.
        /// </summary>
        internal override DifferenceHighlightPoint Copy(int number)
        {
            return new CategoryDifferencePoint(isFrom, number)
            {
                category = category,
                index = index,
                type = type,
                differenceScenario = differenceScenario
            };
        }

        /// <summary>
        /// A point counts as set when it has a category or a positive occurrence index; 0 comes
        /// from the short constructor or a failed parse.
        /// </summary>
        internal override bool IsValid()
        {
            return category != null || index > 0;
        }
    }
}
