// Stands in for Excel's object model (Microsoft.Office.Interop.Excel): the application, workbook, sheet and range enums
// the project's code names.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlApplicationInternational
    {
        xlDecimalSeparator = 3, xlThousandsSeparator = 4, xlListSeparator = 5, xlLeftBrace = 12, xlRightBrace = 13,
        xlColumnSeparator = 14, xlRowSeparator = 15
    }
    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }
    public enum XlBordersIndex
    {
        xlDiagonalDown = 5, xlDiagonalUp = 6, xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10,
        xlInsideVertical = 11, xlInsideHorizontal = 12
    }
    public enum XlBuiltInDialog { xlDialogPrint = 8 }
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135, xlCalculationSemiautomatic = 2 }
    public enum XlDisplayDrawingObjects { xlDisplayShapes = -4104, xlPlaceholders = 2, xlHide = 3 }
    public enum XlFileFormat { xlExcel8 = 56 }
    public enum XlFixedFormatType { xlTypePDF = 0, xlTypeXPS = 1 }
    public enum XlLineStyle { xlContinuous = 1, xlDash = -4115, xlDot = -4118, xlLineStyleNone = -4142 }
    public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone = -4142 }
    public enum XlPasteType { xlPasteAll = -4104, xlPasteValues = -4163 }
    public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
}
