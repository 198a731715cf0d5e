/*
 * Defines the shared state and contract for the two ends of a difference highlight, either
 * category-pinned or dynamic. Each point carries its type, scenario, data column, category and
 * index. It also holds worksheet name stems built once in the constructor from the highlight
 * number and from whether it is the from end. CreatePoint rebuilds a point from the saved property
 * dictionary and picks the subclass, and ToString writes the same keys CreatePoint reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MimeRo.Constants;
using MimeRo.Helpers;


namespace MimeRo.VisualizationLogic.DifferenceHighlight
{
    using Constants = MimeRo.Constants.ChartConstant;

    internal abstract class DifferenceHighlightPoint
    {
        public MimeRo.Constants.ChartConstant.DifferenceType type;
        public MimeRo.Constants.ChartConstant.Scenario differenceScenario;
        public MimeRo.Constants.ChartConstant.DataColumn dataColumn;
        public string category;
        public int index;
        /// <summary>
        /// Selects the 1 or 2 suffix on the name stems and the From or To keys in ToString.
        /// </summary>
        protected bool isFrom;
        protected string CategoryName;
        protected string IndexName;
        protected string TypeName;
        protected string DataColumnName;
        protected string CalculatedIndexName;

        internal abstract void AddNames(Chart chart, int number);

        internal abstract DifferenceHighlightPoint Copy(int number);

        internal abstract void HandleCategoryComboChange(DifferenceComboEntry selectedEntry, IEnumerable<DifferenceComboEntry> items);

        internal abstract bool IsValid();

        internal abstract int GetSelectedIndex(List<DifferenceComboEntry> items);

        protected DifferenceHighlightPoint(bool isFrom, int number)
        {
            this.isFrom = isFrom;
            this.dataColumn = Constants.DataColumn.None;
            // For number 2, the from end gets Difference2Category1, Difference2Index1 and so on,
            // and the to end gets the same stems ending in 2. dataColumn stays None until a
            // scenario change or saved properties set it.
            if (isFrom)
            {
                CategoryName = string.Format("Difference{0}Category1", number);
                IndexName = string.Format("Difference{0}Index1", number);
                DataColumnName = string.Format("Difference{0}DataColumn1", number);
                CalculatedIndexName = (string.Format("Difference{0}CalculatedIndex1", number));
                TypeName = (string.Format("Difference{0}Type1", number));
            } 
            else
            {
                CategoryName = string.Format("Difference{0}Category2", number);
                IndexName = string.Format("Difference{0}Index2", number);
                DataColumnName = string.Format("Difference{0}DataColumn2", number);
                CalculatedIndexName = (string.Format("Difference{0}CalculatedIndex2", number));
                TypeName = (string.Format("Difference{0}Type2", number));
            }
        }

        /// <summary>
        /// With no type key, or with type Category, the point is read as a category point from
        /// named ranges; any other type makes a dynamic point. A missing scenario or data column
        /// becomes None, and a name that is not an enum member makes Enum.Parse throw.
        /// </summary>
        internal static DifferenceHighlightPoint CreatePoint(Dictionary<string, string> properties, string chartPrefix, bool isFrom, int number)
        {
            string value;
            string typePropertyName;
            string scenarioPropertyName;
            string dataColumnPropertyName;
            if (isFrom)
            {
                typePropertyName = "FromType";
                scenarioPropertyName = "FromScenario";
                dataColumnPropertyName = "FromDataColumn";
            }
            else
            {
                typePropertyName = "ToType";
                scenarioPropertyName = "ToScenario";
                dataColumnPropertyName = "ToDataColumn";
            }
            properties.TryGetValue(typePropertyName, out value);
            DifferenceHighlightPoint point;
            if (value == null)
            {   // old data stored in the data, convert into CategoryDifferencePoint
                point = new CategoryDifferencePoint(isFrom, chartPrefix, number);
            }
            else
            {
                var differenceType = (Constants.DifferenceType)Enum.Parse(typeof(Constants.DifferenceType), value);
                if (differenceType == Constants.DifferenceType.Category)
                {
                    point = new CategoryDifferencePoint(isFrom, chartPrefix, number);
                }
                else
                {
                    point = new DynamicDifferenceHighlightPoint(isFrom, differenceType, number);
                }
            }
            properties.TryGetValue(scenarioPropertyName, out value);
            if (value == null)
            {
                point.differenceScenario = Constants.Scenario.None;
            }
            else
            {
                point.differenceScenario = (Constants.Scenario)Enum.Parse(typeof(Constants.Scenario), value);
            }

            properties.TryGetValue(dataColumnPropertyName, out value);
            if (value == null)
            {
                point.dataColumn = Constants.DataColumn.None;
            }
            else
            {
                point.dataColumn = (Constants.DataColumn)Enum.Parse(typeof(Constants.DataColumn), value);
            }
            return point;
        }

        public override string ToString()
        {
            // Each pair starts with a space so it can be appended after the highlight's own
            // fields, giving text like FromScenario:None FromDataColumn:None FromType:Category.
            var text = new StringBuilder();
            if (isFrom)
            {
                text.Append(" FromScenario:" + this.differenceScenario);
                text.Append(" FromDataColumn:" + this.dataColumn);
                text.Append(" FromType:" + this.type);
            }
            else
            {
                text.Append(" ToScenario:" + this.differenceScenario);
                text.Append(" ToDataColumn:" + this.dataColumn);
                text.Append(" ToType:" + this.type);
            }
            return text.ToString();
        }
    }
}
