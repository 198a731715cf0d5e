// Stands in for Excel's object model: the chart, shape and colour enums the project's code names.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlAxisGroup { xlPrimary = 1, xlSecondary = 2 }
    /// <summary>
    /// Excel also defines xlSeriesAxis (3), absent here.
    /// </summary>
    public enum XlAxisType { xlCategory = 1, xlValue = 2 }
    public enum XlChartType
    {
        xlLine = 4, xlPie = 5, xlBubble = 15, xlColumnClustered = 51, xlColumnStacked = 52, xlBarClustered = 57,
        xlBarStacked = 58, xlLineMarkers = 65, xlXYScatterLinesNoMarkers = 75, xlAreaStacked = 76, xlXYScatter = -4169
    }
    /// <summary>
    /// Excel's enum also has xlLabelPositionBestFit (5), xlLabelPositionMixed (6) and
    /// xlLabelPositionCustom (7), absent here.
    /// </summary>
    public enum XlDataLabelPosition
    {
        xlLabelPositionAbove = 0, xlLabelPositionBelow = 1, xlLabelPositionOutsideEnd = 2, xlLabelPositionInsideEnd = 3,
        xlLabelPositionInsideBase = 4, xlLabelPositionCenter = -4108, xlLabelPositionLeft = -4131, xlLabelPositionRight = -4152
    }
    public enum XlDataLabelsType { xlDataLabelsShowValue = 2 }
    public enum XlEndStyleCap { xlNoCap = 2 }
    public enum XlErrorBarDirection { xlY = 1, xlX = -4168 }
    public enum XlErrorBarInclude { xlErrorBarIncludePlusValues = 2, xlErrorBarIncludeMinusValues = 3 }
    public enum XlErrorBarType { xlErrorBarTypeFixedValue = 1, xlErrorBarTypeCustom = -4114 }
    public enum XlMarkerStyle
    {
        xlMarkerStyleSquare = 1, xlMarkerStyleDiamond = 2, xlMarkerStyleTriangle = 3, xlMarkerStyleCircle = 8,
        xlMarkerStyleDash = -4115, xlMarkerStyleNone = -4142
    }
    public enum XlTickLabelPosition
    {
        xlTickLabelPositionNextToAxis = 4, xlTickLabelPositionLow = -4134, xlTickLabelPositionNone = -4142
    }
    public enum XlTickMark { xlTickMarkNone = -4142 }
    public enum XlCategoryType { xlCategoryScale = 2, xlTimeScale = 3 }
    public enum XlScaleType { xlScaleLogarithmic = -4133 }
    public enum XlPlacement { xlMove = 2 }
    public enum XlCopyPictureFormat { xlPicture = -4147 }
    public enum XlPictureAppearance { xlScreen = 1 }
    public enum XlPattern { xlPatternLightUp = 14, xlPatternUp = -4162 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105, xlColorIndexNone = -4142 }
}
