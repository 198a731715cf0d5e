/*
 * Holds shared string names for the chart-building code. Constants containing {0} are composite
 * format templates, and a caller must fill the slot before use. For example,
 * string.Format(DIFFERENCE_CATEGORY1, 2) gives "Difference2Category1", so one template yields a
 * distinct name for each index. Constants without a slot, including every _FUNCTION constant, are
 * fixed names used as they stand.
 */
namespace MimeRo.Constants
{
    /// <summary>
    /// The class is internal and has only const members, so every value is fixed at compile time
    /// and visible only inside this assembly.
    /// </summary>
    internal class ConstructorConstant
    {
        internal const string MULTILEVEL_CATEGORIES = "MultilevelCategories";
        internal const string AXIS = "Axis";
        internal const string AXIS_VALUES = "AxisValues";
        internal const string MAX_FROM_SCENARIOS = "MaxFromScenarios";
        internal const string MIN_FROM_SCENARIOS = "MinFromScenarios";

        /// <summary>
        /// Holds the same text as DIFFERENCE_Y_FUNCTION, so the two are equal when compared as
        /// strings, yet editing one leaves the other unchanged.
        /// </summary>
        internal const string DIFFERENCEY = "DifferenceY";
        /// <summary>
        /// The ...1 and ...2 templates below come in pairs that share the same {0} slot; with index
        /// 0, DIFFERENCE_INDEX1 and DIFFERENCE_INDEX2 give "Difference0Index1" and
        /// "Difference0Index2", which differ only in the trailing digit.
        /// </summary>
        internal const string DIFFERENCE_CATEGORY1 = "Difference{0}Category1";
        internal const string DIFFERENCE_INDEX1 = "Difference{0}Index1";
        internal const string DIFFERENCE_DATACOLUMN1 = "Difference{0}DataColumn1";
        internal const string DIFFERENCE_CALCULATED_INDEX1 = "Difference{0}CalculatedIndex1";

        internal const string DIFFERENCE_CATEGORY2 = "Difference{0}Category2";
        internal const string DIFFERENCE_INDEX2 = "Difference{0}Index2";
        internal const string DIFFERENCE_DATACOLUMN2 = "Difference{0}DataColumn2";
        internal const string DIFFERENCE_CALCULATED_INDEX2 = "Difference{0}CalculatedIndex2";

        internal const string DIFFERENCE_CALCULATED_INDEX_FUNCTION = "DifferenceCalculatedIndex";
        internal const string DIFFERENCE_CALCULATED_DYNAMIC_INDEX_FUNCTION = "DifferenceCalculatedDynamicIndex";
        internal const string DIFFERENCE_CALCULATED_DYNAMIC_INDEX_SEGMENTS_FUNCTION = "DifferenceCalculatedDynamicIndexSegments";
        
        /// <summary>
        /// Each templated name keeps a fixed prefix and suffix, so names built for different
        /// indexes differ only in the number; for index 10, DIFFERENCE_X gives "Difference10X".
        /// </summary>
        internal const string DIFFERENCE_X = "Difference{0}X";
        internal const string DIFFERENCE_X_FUNCTION = "DifferenceX";
        internal const string DIFFERENCE_Y = "Difference{0}Y";
        internal const string DIFFERENCE_Y_FUNCTION = "DifferenceY";
        
        internal const string DIFFERENCE_Y1 = "Difference{0}Y1";
        internal const string DIFFERENCE_LABEL_Y1 = "Difference{0}LabelY1";
        internal const string DIFFERENCE_Y2 = "Difference{0}Y2";
        internal const string DIFFERENCE_LABEL_Y2 = "Difference{0}LabelY2";


        internal const string DIFFERENCE_ERORBARS_FUNCTION = "DifferenceErrorBars";
        internal const string DIFFERENCE_PLUS = "Difference{0}Plus";
        internal const string DIFFERENCE_MINUS = "Difference{0}Minus";
        internal const string DIFFERENCE_CONNECTOR_FUNCTION = "DifferenceConnector";

        internal const string DIFFERENCE_ABSOLUTE_LABEL = "Difference{0}AbsoluteLabel";
        internal const string DIFFERENCE_RELATIVE_LABEL = "Difference{0}RelativeLabel";
        internal const string DIFFERENCE_LABEL_Y = "Difference{0}LabelY";
        /// <summary>
        /// The value is "DifferenceLabelY", so any comparison against this constant matches that
        /// text and not the identifier's wording.
        /// </summary>
        internal const string DIFFERENCE_POINT_Y_FUNCTION = "DifferenceLabelY";
        internal const string DIFFERENCE_CONNECTOR1 = "Difference{0}Connector1";
        internal const string DIFFERENCE_CONNECTOR2 = "Difference{0}Connector2";

        internal const string DIFFERENCE_CATEGORIES = "DifferenceCategories";
        internal const string DIFFERENCE_TYPE1 = "Difference{0}Type1";
        internal const string DIFFERENCE_TYPE2 = "Difference{0}Type2";

        internal const string MIN_LIMIT = "MinLimit";
        internal const string MAX_LIMIT = "MaxLimit";
    }
}
