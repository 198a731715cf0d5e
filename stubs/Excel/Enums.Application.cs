// Stands in for Excel's object model (Microsoft.Office.Interop.Excel): the application, workbook, sheet and range enums
// the project's code names.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlApplicationInternational
    {
        xlListSeparator = 5, xlLeftBrace = 12, xlRightBrace = 13,
        xlColumnSeparator = 14, xlRowSeparator = 15
    }
    public enum XlBorderWeight { xlThin = 2, xlMedium = -4138 }
    public enum XlBordersIndex
    {
        xlDiagonalDown = 5, xlDiagonalUp = 6, xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10,
        xlInsideVertical = 11, xlInsideHorizontal = 12
    }
    public enum XlBuiltInDialog { xlDialogPrint = 8 }
    /// <summary>
    /// Excel's xlCalculationSemiautomatic (2) is not defined here.
    /// </summary>
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135 }
    public enum XlDisplayDrawingObjects { xlDisplayShapes = -4104, xlHide = 3 }
    public enum XlFileFormat { xlExcel8 = 56 }
    public enum XlFixedFormatType { xlTypePDF = 0 }
    public enum XlLineStyle { xlContinuous = 1, xlLineStyleNone = -4142 }
    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone = -4142 }
    public enum XlPasteType { xlPasteAll = -4104, xlPasteValues = -4163 }
    public enum XlReferenceStyle { xlA1 = 1 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }
    /// <summary>
    /// Excel also has xlSheetHidden (0), which this stub lacks.
    /// </summary>
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetVeryHidden = 2 }
}
