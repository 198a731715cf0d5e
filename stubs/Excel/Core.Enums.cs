// Stands in for the Office core library (Microsoft.Office.Core): the Mso* enums the project's code names, and the
// two Xl* enums the code names under this namespace.
namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office's MsoTriState also has msoTriStateMixed (-2) and msoTriStateToggle (-3); this stub
    /// lacks them.
    /// </summary>
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1 }
    public enum MsoArrowheadStyle { msoArrowheadNone = 1, msoArrowheadTriangle = 2, msoArrowheadOpen = 3 }
    public enum MsoAutoShapeType { msoShapeRectangle = 1, msoShapeIsoscelesTriangle = 7, msoShapeOval = 9, msoShapePentagon = 51, msoShapeNotPrimitive = 138 }
    /// <summary>
    /// Office's MsoAutoSize also has msoAutoSizeTextToFitShape (2), which this stub lacks.
    /// </summary>
    public enum MsoAutoSize { msoAutoSizeNone = 0, msoAutoSizeShapeToFitText = 1 }
    public enum MsoChartElementType
    {
        msoElementChartTitleCenteredOverlay = 2, msoElementPrimaryCategoryAxisNone = 348,
        msoElementPrimaryCategoryGridLinesMajor = 334, msoElementPrimaryValueAxisShow = 353,
        msoElementSecondaryCategoryAxisNone = 364, msoElementSecondaryCategoryAxisShow = 365,
        msoElementSecondaryCategoryAxisReverse = 368, msoElementSecondaryValueAxisNone = 369,
        msoElementSecondaryValueAxisShow = 370
    }
    public enum MsoEditingType { msoEditingAuto = 0 }
    public enum MsoSegmentType { msoSegmentCurve = 1 }
    public enum MsoGradientStyle { msoGradientHorizontal = 1, msoGradientVertical = 2 }
    public enum MsoLineDashStyle
    {
        msoLineSolid = 1, msoLineSquareDot = 2, msoLineRoundDot = 3, msoLineSysDash = 10, msoLineSysDot = 11
    }
    public enum MsoLineStyle { msoLineSingle = 1, msoLineThinThin = 2 }
    public enum MsoParagraphAlignment { msoAlignLeft = 1, msoAlignCenter = 2 }
    public enum MsoPatternType
    {
        msoPatternLightUpwardDiagonal = 21, msoPatternDarkUpwardDiagonal = 27, msoPatternWideUpwardDiagonal = 28
    }
    public enum MsoTextOrientation { msoTextOrientationHorizontal = 1 }
    public enum MsoThemeColorIndex { msoThemeColorBackground1 = 14 }
    public enum XlDataLabelPosition { xlLabelPositionAbove = 0, xlLabelPositionRight = -4152 }
    public enum XlHAlign { xlHAlignLeft = -4131 }
}
