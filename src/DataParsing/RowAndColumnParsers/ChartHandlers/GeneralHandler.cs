/*
 * Decides where a chart's categories sit (in a row or in a column) from the chart task,
 * orientation, options and the grid's row and column counts. RowsAndColumnsHandler gets an
 * instance from HandlerFactory and asks it, in turn, for a default location, a row-versus-column
 * preference and a count-based fallback. Each answer is worked out from the fixed values set in
 * the constructor. The virtual members let subclasses change these rules.
 */
using MimeRo.DataParsing.Data;
using MimeRo.DataParsing.VisualizationData;
using MimeRo.Helpers;
using MimeRo.VisualizationLogic;

namespace MimeRo.DataParsing.RowAndColumnParsers.ChartHandlers
{
    public class GeneralHandler
    {
        protected ChartOrientation Orientation { get; private set; }

        protected int NumberOfColumns { get; }

        protected int NumberOfRows { get; }

        protected ChartOptions ChartOptions { get; }

        protected bool HorizontalChart { get; }

        protected ChartTask ChartTask { get; }

        public readonly bool PreferHeadersOverCategories;

        public GeneralHandler(ChartTask chartTask, ChartOrientation orientation, ChartOptions chartOptions, int numberOfColumns, int numberOfRows)
        {
            Orientation = orientation;
            NumberOfColumns = numberOfColumns;
            NumberOfRows = numberOfRows;
            ChartOptions = chartOptions;
            ChartTask = chartTask;

            HorizontalChart = orientation == ChartOrientation.Horizontal;
            // This runs after the properties above are set, so the virtual method can read them;
            // an override runs before any subclass constructor body, so it can only use base
            // state.
            PreferHeadersOverCategories = SetPreferHeadersOverCategories();
        }

        /// <summary>
        /// Returns true for a horizontal chart with a single column or a vertical chart with a
        /// single row; otherwise false.
        /// </summary>
        protected virtual bool SetPreferHeadersOverCategories()
        {
            if ((HorizontalChart && NumberOfColumns == 1) || (!HorizontalChart && NumberOfRows == 1))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when there are at least as many columns as rows, e.g. 5 columns and 3 rows gives
        /// true, 3 and 5 gives false.
        /// </summary>
        public virtual bool PreferCategoriesInRows()
        {
            return NumberOfColumns >= NumberOfRows;
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins. For example, with 1 row and 2
        /// columns, a Structure chart with Vertical orientation returns Columns through
        /// ChartFromTwoCellsInColumns. A task outside that list falls through to the NumberOfRows
        /// == 1 check and returns Rows. NotSet means the caller must decide by other means.
        /// </summary>
        public virtual VisualizationDataOrganizer.CategoriesLocation SetDefaultOrientation(Data.Data[] columns, Data.Data[] rows)
        {
            bool columnsParsed = columns.Length != 0;
            bool rowsParsed = rows.Length != 0;

            if (ChartFromTwoCellsInColumns())
            {
                return VisualizationDataOrganizer.CategoriesLocation.Columns;
            }

            if (ChartFromTwoCellsInRows())
            {
                return VisualizationDataOrganizer.CategoriesLocation.Rows;
            }

            if (NumberOfColumns == 1)
            {
                return VisualizationDataOrganizer.CategoriesLocation.Columns;
            }

            if (NumberOfRows == 1)
            {
                return VisualizationDataOrganizer.CategoriesLocation.Rows;
            }

            // The length checks stop columns[0] and rows[0] from being indexed when nothing was
            // parsed. A first line counts as categories only if it is not a header of repeating
            // items.
            if (NumberOfColumns == 2 && columnsParsed &&
                !columns[0].IsHeaderWithRepeatingItems(null, GetMaximumNumberOfColumns()) &&
                columns[0].AreCategories(PreferHeadersOverCategories, -1, false, null))
            {
                return VisualizationDataOrganizer.CategoriesLocation.Columns;
            }

            if (NumberOfRows == 2 && rowsParsed &&
                !rows[0].IsHeaderWithRepeatingItems(null, GetMaximumNumberOfColumns()) &&
                rows[0].AreCategories(PreferHeadersOverCategories, -1, false, null))
            {
                return VisualizationDataOrganizer.CategoriesLocation.Rows;
            }

            // default result
            return VisualizationDataOrganizer.CategoriesLocation.NotSet;
        }

        // the API can interpret a category in first row or in first column As a header,
        // we need to set this parameter as it would be a category
        bool ChartFromTwoCellsInColumns()
        {
            if (NumberOfRows == 1 && NumberOfColumns == 2 && CreateOneCategoryChartFromColumn())
            {
                return true;
            }

            return false;
        }

        // the API can interpret a category in first row or in first column As a header,
        // we need to set this parameter as it would be a category
        bool ChartFromTwoCellsInRows()
        {
            if (NumberOfRows == 2 && NumberOfColumns == 1 && CreateOneCategoryChartFromRow())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The column rule covers more cases than CreateOneCategoryChartFromRow: PlusMinus and
        /// PlusMinusDot, and Structure with Vertical orientation, appear only here.
        /// </summary>
        bool CreateOneCategoryChartFromColumn()
        {
            if (ChartTask == ChartTask.PlusMinus || 
                ChartTask == ChartTask.PlusMinusDot || 
                ChartTask == ChartTask.VarianceACT || 
                ChartTask == ChartTask.Butterfly || 
                ChartTask == ChartTask.VarianceArea ||
                (ChartTask == ChartTask.Structure && Orientation == ChartOrientation.Vertical) ||
                (ChartTask == ChartTask.Structure && ChartOptions == ChartOptions.Multiple))
            {
                return true;
            }
            return false;
        }

        bool CreateOneCategoryChartFromRow()
        {
            return ChartTask == ChartTask.VarianceACT ||
                ChartTask == ChartTask.VarianceArea ||
                ChartTask == ChartTask.Butterfly ||
                (ChartTask == ChartTask.Structure && ChartOptions == ChartOptions.Multiple);
        }

        /// <summary>
        /// This limit is passed to IsHeaderWithRepeatingItems; subclasses may override it.
        /// </summary>
        public virtual int GetMaximumNumberOfColumns()
        {
            return 4;
        }

        /// <summary>
        /// If the task's default column count, fed with the actual column count, is more than the
        /// columns present, categories go to Rows. The same test on rows gives Columns. Otherwise
        /// the smaller dimension holds the categories, and a tie goes to Columns: 3 columns and 5
        /// rows gives Columns.
        /// </summary>
        public VisualizationDataOrganizer.CategoriesLocation SetOrientationBasedOnNumberOfRowsAndColumns() 
        {
            int defaultNumberOfColumnsIfOrientationIsInColumns = ChartHelpers.GetDefaultNumberOfColumns(ChartTask, ChartOptions, NumberOfColumns);
            int defaultNumberOfColumnsIfOrientationIsInRows = ChartHelpers.GetDefaultNumberOfColumns(ChartTask, ChartOptions, NumberOfRows);

            if (defaultNumberOfColumnsIfOrientationIsInColumns > NumberOfColumns)
            {
                return VisualizationDataOrganizer.CategoriesLocation.Rows;
            }
            if (defaultNumberOfColumnsIfOrientationIsInRows > NumberOfRows)
            {
                return VisualizationDataOrganizer.CategoriesLocation.Columns;
            }


            if (NumberOfColumns <= NumberOfRows)
            {
                return VisualizationDataOrganizer.CategoriesLocation.Columns;
            }
            return VisualizationDataOrganizer.CategoriesLocation.Rows;
        }
    }
}
