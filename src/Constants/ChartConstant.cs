namespace MimeRo.Constants
{
    /// <summary>
    /// Enums shared by the charts, the difference highlights and the worksheet functions. Their
    /// names are saved in custom properties and their numbers in worksheet names, so members keep
    /// their order and values; new members go at the end.
    /// </summary>
    public static class ChartConstant
    {
        /// <summary>
        /// The scenario a series column stands for, read from its header.
        /// </summary>
        public enum Scenario
        {
            None,
            Actual,
            Forecast,
            PreviousYear,
            Target,
            Zero
        }

        /// <summary>
        /// The data column a difference highlight point reads. The comparison columns are 1 to 3,
        /// as the worksheet functions read segments 2 and 3 by number.
        /// </summary>
        public enum DataColumn
        {
            None = 0,
            ComparisonColumn1 = 1,
            ComparisonColumn2 = 2,
            ComparisonColumn3 = 3,
            BaseColumn = 4
        }

        /// <summary>
        /// How a difference highlight point picks its value: a fixed category or a rule.
        /// </summary>
        public enum DifferenceType
        {
            Category,
            First,
            Last,
            NextToLast,
            Min,
            Max,
            Corresponding,
            CorrespondingFirst
        }
    }
}
