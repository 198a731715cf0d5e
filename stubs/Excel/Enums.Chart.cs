// Stands in for Excel's object model: the chart, shape and colour enums the project's code names.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAxisGroup { xlPrimary = 1, xlSecondary = 2 }
    public enum XlAxisType { xlCategory = 1, xlValue = 2, xlSeriesAxis = 3 }
    public enum XlChartType
    {
        xlLine = 4, xlPie = 5, xlBubble = 15, xlColumnClustered = 51, xlColumnStacked = 52, xlBarClustered = 57,
        xlBarStacked = 58, xlLineMarkers = 65, xlXYScatterLinesNoMarkers = 75, xlAreaStacked = 76, xlXYScatter = -4169
    }
    public enum XlDataLabelPosition
    {
        xlLabelPositionAbove = 0, xlLabelPositionBelow = 1, xlLabelPositionOutsideEnd = 2, xlLabelPositionInsideEnd = 3,
        xlLabelPositionInsideBase = 4, xlLabelPositionCenter = -4108, xlLabelPositionLeft = -4131, xlLabelPositionRight = -4152
    }
    public enum XlDataLabelsType { xlDataLabelsShowNone = -4142, xlDataLabelsShowValue = 2 }
    public enum XlEndStyleCap { xlCap = 1, xlNoCap = 2 }
    public enum XlErrorBarDirection { xlY = 1, xlX = -4168 }
    public enum XlErrorBarInclude
    {
        xlErrorBarIncludeBoth = 1, xlErrorBarIncludePlusValues = 2, xlErrorBarIncludeMinusValues = 3, xlErrorBarIncludeNone = -4142
    }
    public enum XlErrorBarType { xlErrorBarTypeFixedValue = 1, xlErrorBarTypeCustom = -4114 }
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152 }
    public enum XlMarkerStyle
    {
        xlMarkerStyleSquare = 1, xlMarkerStyleDiamond = 2, xlMarkerStyleTriangle = 3, xlMarkerStyleCircle = 8,
        xlMarkerStyleDash = -4115, xlMarkerStyleNone = -4142
    }
    public enum XlTickLabelPosition
    {
        xlTickLabelPositionNextToAxis = 4, xlTickLabelPositionHigh = -4127, xlTickLabelPositionLow = -4134, xlTickLabelPositionNone = -4142
    }
    public enum XlTickMark { xlTickMarkInside = 2, xlTickMarkOutside = 3, xlTickMarkCross = 4, xlTickMarkNone = -4142 }
    public enum XlCategoryType { xlCategoryScale = 2, xlTimeScale = 3, xlAutomaticScale = -4105 }
    public enum XlScaleType { xlScaleLinear = -4132, xlScaleLogarithmic = -4133 }
    public enum XlPlacement { xlMoveAndSize = 1, xlMove = 2, xlFreeFloating = 3 }
    public enum XlCopyPictureFormat { xlBitmap = 2, xlPicture = -4147 }
    public enum XlPictureAppearance { xlScreen = 1, xlPrinter = 2 }
    public enum XlPattern { xlPatternSolid = 1, xlPatternLightUp = 14, xlPatternUp = -4162 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }
}
