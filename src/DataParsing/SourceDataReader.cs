using System;
using MimeRo.ExceptionHandling;
using MimeRo.Helpers;
using Excel = Microsoft.Office.Interop.Excel;

namespace MimeRo.DataParsing
{
  internal static class SourceDataReader
  {
    /// <summary>
    /// For performance reasons, Excel COM API must be used as less as possible, so we work with source data in memory
    /// <see cref="https://docs.microsoft.com/en-us/visualstudio/vsto/excel-object-model-improvements"/>
    /// 
    /// But input data can also be ranges, so we need specific algorithm for converting all this data to our internal memory array.
    /// We have to count if all ranges have same column count or row count, respectively and if so, take row count or column count
    /// and multiple it by number of ranges and create result array with this dimensions.
    /// </summary>
    public static object[,] ReadIntoMemory(Excel.Range selection)
    {
      if (OneArea(selection))
      {
        return ParseDataFromOneArea(selection);
      }
      else
      {
        return ParseDataFromMultipleAreas(selection);
      }
    }

    private static bool OneArea(Excel.Range selection) => selection.Areas.Count == 1;

    private static object[,] ParseDataFromOneArea(Excel.Range selection)
    {
      int row_no = selection.Rows.Count;
      int column_no = selection.Columns.Count;

      object[,] result = new object[row_no, column_no];

      for (int r = 0; r < row_no; r++)
      {
        for (int c = 0; c < column_no; c++)
        {
          result[r, c] = GetValue(selection, r, c);
        }
      }

      return result;
    }

    private static object[,] ParseDataFromMultipleAreas(Excel.Range selection)
    {
      int rowCount, columnCount;

      bool transpose = false;

      object[,] result;
      int lastIndex;

      // Areas of equal height go side by side; otherwise areas of equal width are stacked one
      // below another.
      if (ValidColumnsSelected(selection))
      {
        transpose = true;

        rowCount = selection.Rows.Count;
        columnCount = 0;
        foreach (Excel.Range area in selection.Areas)
        {
          if (area != null)
          {
            columnCount += area.Columns.Count;
          }
        }
      }
      else if (ValidRowsSelected(selection))
      {
        rowCount = 0;
        columnCount = selection.Columns.Count;
        foreach (Excel.Range area in selection.Areas)
        {
          if (area != null)
          {
            rowCount += area.Rows.Count;
          }
        }
      }
      else
      {
        // Raised when the areas share neither a height nor a width, since no rectangular table can
        // hold them.
        throw new InsertionException(Localizations.Notifications.IncorrectRangeLengths);
      }

      result = new object[rowCount, columnCount];
      lastIndex = 0;

      foreach (Excel.Range area in selection.Areas)
      {
        for (int r = 0; r < area.Rows.Count; r++)
        {
          for (int c = 0; c < area.Columns.Count; c++)
          {
            object value = GetValue(area, r, c);
            if (transpose)
            {
              result[r, c + lastIndex] = value;
            }
            else
            {
              result[r + lastIndex, c] = value;
            }
          }
        }
        // Offset of the next area. For stacked areas of 3 and 2 rows, the second starts at row 3
        // and the table has 5 rows.
        lastIndex += transpose ? area.Columns.Count : area.Rows.Count;
      }

      return result;
    }

    /// <summary>
    /// Rows are at equal length
    /// </summary>
    private static bool ValidColumnsSelected(Excel.Range selection)
    {
      // For a selection of several areas, Rows refers to the first area only, so every other area
      // is compared with that one's height.
      var firstAreaRowCount = selection.Rows.Count;
      // A first area of a single row never counts as side by side, so such selections are left to
      // the stacking check below.
      if (firstAreaRowCount == 1) return false;
      foreach (Excel.Range area in selection.Areas)
      {
        if (area.Rows.Count != firstAreaRowCount) return false;
      }
      return true;
    }

    /// <summary>
    /// Columns are at equal length
    /// </summary>
    private static bool ValidRowsSelected(Excel.Range selection)
    {
      var firstAreaColumnCount = selection.Columns.Count;
      foreach (Excel.Range area in selection.Areas)
      {
        if (area.Columns.Count != firstAreaColumnCount) return false;
      }
      return true;
    }


    private static object GetValue(Excel.Range selection, int i, int j)
    {
      // Cell lookup is 1-based while the result array is 0-based.
      var currentCell = RangeHelpers.GetCellValue(selection, i + 1, j + 1);

      // Error cells are read as zero before Value2 is touched, so they never reach the string or
      // date handling.
      if (RangeHelpers.IsNa(currentCell)) return 0d;

      // This calls the Value2 COM API property, which extracts cell value from current Excel cell
      var value = currentCell.Value2;
      if (value is string s)
      {
        // Blank or whitespace-only text becomes null rather than an empty string; other text is
        // trimmed.
        if (string.IsNullOrWhiteSpace(s)) return null;
        return s.Trim();
      }

      // Value2 gives dates as plain doubles, so a date number format is the only sign that the
      // cell holds a date.
      if (IsDate(currentCell, value)) return DateTime.FromOADate(value);

      return value;
    }

    private static bool IsDate(Excel.Range currentCell, object value)
    {
      if (value == null) return false;
      var numberFormat = currentCell?.NumberFormat?.ToString();

      // This is a guess from the format text: any year code or day or month code next to a slash
      // counts as a date.
      return numberFormat != null && (numberFormat.Contains("yy") || numberFormat.Contains("/m")
                                          || numberFormat.Contains("m/") || numberFormat.Contains("/d")
                                          || numberFormat.Contains("d/"));
    }

    /// <summary>
    /// Builds the whole table as tab-separated text, writing "null" for empty cells, and logs it to
    /// the debug output.
    /// </summary>
    private static void PrintSourceData(object[,] data)
    {
      string message = string.Empty;
      int rowCount = data.GetLength(0);
      int colCount = data.GetLength(1);
      message += "Chart raw input data: " + Environment.NewLine;
      message += "Rows: " + rowCount + Environment.NewLine;
      message += "Cols: " + colCount + Environment.NewLine;

      for (int row = 0; row < rowCount; row++)
      {
        for (int col = 0; col < colCount; col++)
        {
          message = message + (data[row, col]?.ToString() ?? "null") + "\t";
        }
        message += Environment.NewLine;
      }

      Helpers.LogHelper.Write(Logging.DebugLogger.LogOutput.CurrentDevelopment, message);
    }
  }
}
