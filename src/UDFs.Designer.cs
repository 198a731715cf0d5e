using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;

using Microsoft.Win32;

namespace MimeRo
{
	using AddinExpress.MSO;



	/// <summary>
	///   ADD-IN EXPRESS Excel User-Defined Functions Module.
	/// </summary>
    public partial class UDFs : ADXXLLModule
    {
        #region ADX Designer generated code
        /// <summary>
        /// Builds every hidden worksheet function descriptor and groups each under its chart-family
        /// category before registration.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
			this.VarianceACT = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
			this.VarianceACTSeriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTHighlightsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceActOffsetUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTPositiveUDf = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTNegativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTDeviationLabelsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTDeviationLabelsXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTHSeriesMaxUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTHSeriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTHHighlightsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTHOffsetUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTHDeviationOffsetUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTHDeviationLabelsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACTHDeviationLabelsXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceActHAxisUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceActHAxisXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceActHDifferenceYUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinus = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
			this.PlusMinusPositiveUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusNegativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusZerosUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusLabelsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusPositiveLabelsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusNegativeLabelsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusOutliersUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusOutlierLabelUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusOutlierLabelNameUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusDotYValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PlusMinusDifferenceYUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceArea = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
			this.AreaPlusMinusUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaXValuesLinesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaBlanksUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaPositiveUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaNegativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaLabelsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaLabelsXValuesBaseUpperUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaLabelsXValuesBaseLowerUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaLabelsXValuesComparisonUpperUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaLabelsXValuesComparisonLowerUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceAreaHighlightsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceAreaDifferenceYUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaLabelsXValuesUpperBaseUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AreaLabelsXValuesLowerBaseUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWhole = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
			this.PartToWholeMaxUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeMinUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeLegendUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeLegendXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeSumUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeSumPositiveUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeZerosUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeVerticalLegendUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeVerticalLegendXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartWholeYValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.PartToWholeDifferenceYUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructure = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
			this.TimeAndStructureSeriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureBaseSeriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureMinMaxUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureLabelsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureLabelsMultipleUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureDotYValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureLineXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureDelimiterXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureDelimiterValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructurePointUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructurePointBaseUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.TimeAndStructureDifferenceYUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.Contribution = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
			this.ContributionFixUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionPositiveUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionNegativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionReversedNegativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionReversedPositiveUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionOffsetUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionCumulativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionAxisOffsetUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionLabelsPositiveUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionLabelsNegativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionLabelsFixPositiveUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionLabelsFixNegativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionLabelsValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionAxisOffsetSeriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionAxisUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionFirstCumulativeUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionLinesValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionLinesXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionDifferenceYUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionDifferenceLabelUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.ContributionMaxAllowedBreakUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.CommonUDFs = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
			this.DelimiterValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.DelimiterXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.CategoriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MultilevelCategoriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MaxFromSeriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MinFromSeriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VisibleMaxUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VisibleMinUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MaxFromScenariosUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MinFromScenariosUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.LabelOffsetUDf = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.FixedValueSeriesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.DelimiterFromClassXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.SemanticAxisXValuesUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.SemanticAxisUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MaxFromSeriesWithBreakUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MaxInvUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MinInvUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.MinLimitUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.DifferenceXUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.DifferenceYUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.DifferenceLabelYUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.DifferenceLabelUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.AxisUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.HighlightsUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.Butterfly = new AddinExpress.MSO.ADXExcelFunctionCategory(this.components);
			this.ButterflyLegendUDF = new AddinExpress.MSO.ADXExcelFunctionDescriptor(this.components);
			this.VarianceACT.CategoryName = "VarianceACT";
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTSeriesUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTHighlightsUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceActOffsetUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTPositiveUDf);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTNegativeUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTDeviationLabelsUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTDeviationLabelsXValuesUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTHSeriesMaxUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTHSeriesUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTHHighlightsUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTHOffsetUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTHDeviationOffsetUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTHDeviationLabelsUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceACTHDeviationLabelsXValuesUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceActHAxisUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceActHAxisXValuesUDF);
			this.VarianceACT.FunctionDescriptors.Add(this.VarianceActHDifferenceYUDF);
			// 
			// VarianceACTSeriesUDF
			// 
			this.VarianceACTSeriesUDF.FunctionName = "VarianceACTVSeries";
			this.VarianceACTSeriesUDF.IsHidden = true;
			this.VarianceACTSeriesUDF.IsMacro = false;
			// 
			// VarianceACTHighlightsUDF
			// 
			this.VarianceACTHighlightsUDF.FunctionName = "VarianceACTVHighlights";
			this.VarianceACTHighlightsUDF.IsHidden = true;
			this.VarianceACTHighlightsUDF.IsMacro = false;
			// 
			// VarianceActOffsetUDF
			// 
			this.VarianceActOffsetUDF.FunctionName = "VarianceACTVOffset";
			this.VarianceActOffsetUDF.IsHidden = true;
			this.VarianceActOffsetUDF.IsMacro = false;
			// 
			// VarianceACTPositiveUDf
			// 
			this.VarianceACTPositiveUDf.FunctionName = "VarianceACTVPositive";
			this.VarianceACTPositiveUDf.IsHidden = true;
			this.VarianceACTPositiveUDf.IsMacro = false;
			// 
			// VarianceACTNegativeUDF
			// 
			this.VarianceACTNegativeUDF.FunctionName = "VarianceACTVNegative";
			this.VarianceACTNegativeUDF.IsHidden = true;
			this.VarianceACTNegativeUDF.IsMacro = false;
			// 
			// VarianceACTDeviationLabelsUDF
			// 
			this.VarianceACTDeviationLabelsUDF.FunctionName = "VarianceACTVDeviationLabels";
			this.VarianceACTDeviationLabelsUDF.IsHidden = true;
			this.VarianceACTDeviationLabelsUDF.IsMacro = false;
			// 
			// VarianceACTDeviationLabelsXValuesUDF
			// 
			this.VarianceACTDeviationLabelsXValuesUDF.FunctionName = "VarianceACTVDeviationLabelsXValues";
			this.VarianceACTDeviationLabelsXValuesUDF.IsHidden = true;
			this.VarianceACTDeviationLabelsXValuesUDF.IsMacro = false;
			// 
			// VarianceACTHSeriesMaxUDF
			// 
			this.VarianceACTHSeriesMaxUDF.FunctionName = "VarianceACTHSeriesMax";
			this.VarianceACTHSeriesMaxUDF.IsHidden = true;
			this.VarianceACTHSeriesMaxUDF.IsMacro = false;
			// 
			// VarianceACTHSeriesUDF
			// 
			this.VarianceACTHSeriesUDF.FunctionName = "VarianceACTHSeries";
			this.VarianceACTHSeriesUDF.IsHidden = true;
			this.VarianceACTHSeriesUDF.IsMacro = false;
			// 
			// VarianceACTHHighlightsUDF
			// 
			this.VarianceACTHHighlightsUDF.FunctionName = "VarianceACTHHighlights";
			this.VarianceACTHHighlightsUDF.IsHidden = true;
			this.VarianceACTHHighlightsUDF.IsMacro = false;
			// 
			// VarianceACTHOffsetUDF
			// 
			this.VarianceACTHOffsetUDF.FunctionName = "VarianceACTHOffset";
			this.VarianceACTHOffsetUDF.IsHidden = true;
			this.VarianceACTHOffsetUDF.IsMacro = false;
			// 
			// VarianceACTHDeviationOffsetUDF
			// 
			this.VarianceACTHDeviationOffsetUDF.FunctionName = "VarianceACTHDeviationOffset";
			this.VarianceACTHDeviationOffsetUDF.IsHidden = true;
			this.VarianceACTHDeviationOffsetUDF.IsMacro = false;
			// 
			// VarianceACTHDeviationLabelsUDF
			// 
			this.VarianceACTHDeviationLabelsUDF.FunctionName = "VarianceACTHDeviationLabels";
			this.VarianceACTHDeviationLabelsUDF.IsHidden = true;
			this.VarianceACTHDeviationLabelsUDF.IsMacro = false;
			// 
			// VarianceACTHDeviationLabelsXValuesUDF
			// 
			this.VarianceACTHDeviationLabelsXValuesUDF.FunctionName = "VarianceACTHDeviationLabelsXValues";
			this.VarianceACTHDeviationLabelsXValuesUDF.IsHidden = true;
			this.VarianceACTHDeviationLabelsXValuesUDF.IsMacro = false;
			// 
			// VarianceActHAxisUDF
			// 
			this.VarianceActHAxisUDF.FunctionName = "VarianceActHAxis";
			this.VarianceActHAxisUDF.IsHidden = true;
			this.VarianceActHAxisUDF.IsMacro = false;
			// 
			// VarianceActHAxisXValuesUDF
			// 
			this.VarianceActHAxisXValuesUDF.FunctionName = "VarianceActHAxisXValues";
			this.VarianceActHAxisXValuesUDF.IsHidden = true;
			this.VarianceActHAxisXValuesUDF.IsMacro = false;
			// 
			// VarianceActHDifferenceYUDF
			// 
			this.VarianceActHDifferenceYUDF.FunctionName = "VarianceActHDifferenceY";
			this.VarianceActHDifferenceYUDF.IsHidden = true;
			this.VarianceActHDifferenceYUDF.IsMacro = false;
			// 
			// PlusMinus
			// 
			this.PlusMinus.CategoryName = "PlusMinus";
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusPositiveUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusNegativeUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusZerosUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusLabelsUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusPositiveLabelsUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusNegativeLabelsUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusOutliersUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusOutlierLabelUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusOutlierLabelNameUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusDotYValuesUDF);
			this.PlusMinus.FunctionDescriptors.Add(this.PlusMinusDifferenceYUDF);
			// 
			// PlusMinusPositiveUDF
			// 
			this.PlusMinusPositiveUDF.FunctionName = "PlusMinusPositive";
			this.PlusMinusPositiveUDF.IsHidden = true;
			this.PlusMinusPositiveUDF.IsMacro = false;
			// 
			// PlusMinusNegativeUDF
			// 
			this.PlusMinusNegativeUDF.FunctionName = "PlusMinusNegative";
			this.PlusMinusNegativeUDF.IsHidden = true;
			this.PlusMinusNegativeUDF.IsMacro = false;
			// 
			// PlusMinusZerosUDF
			// 
			this.PlusMinusZerosUDF.FunctionName = "PlusMinusZeros";
			this.PlusMinusZerosUDF.IsHidden = true;
			this.PlusMinusZerosUDF.IsMacro = false;
			// 
			// PlusMinusLabelsUDF
			// 
			this.PlusMinusLabelsUDF.FunctionName = "PlusMinusLabels";
			this.PlusMinusLabelsUDF.IsHidden = true;
			this.PlusMinusLabelsUDF.IsMacro = false;
			// 
			// PlusMinusPositiveLabelsUDF
			// 
			this.PlusMinusPositiveLabelsUDF.FunctionName = "PlusMinusPositiveLabels";
			this.PlusMinusPositiveLabelsUDF.IsHidden = true;
			this.PlusMinusPositiveLabelsUDF.IsMacro = false;
			// 
			// PlusMinusNegativeLabelsUDF
			// 
			this.PlusMinusNegativeLabelsUDF.FunctionName = "PlusMinusNegativeLabels";
			this.PlusMinusNegativeLabelsUDF.IsHidden = true;
			this.PlusMinusNegativeLabelsUDF.IsMacro = false;
			// 
			// PlusMinusOutliersUDF
			// 
			this.PlusMinusOutliersUDF.FunctionName = "PlusMinusOutliers";
			this.PlusMinusOutliersUDF.IsHidden = true;
			this.PlusMinusOutliersUDF.IsMacro = false;
			// 
			// PlusMinusOutlierLabelUDF
			// 
			this.PlusMinusOutlierLabelUDF.FunctionName = "PlusMinusOutlierLabel";
			this.PlusMinusOutlierLabelUDF.IsHidden = true;
			this.PlusMinusOutlierLabelUDF.IsMacro = false;
			// 
			// PlusMinusOutlierLabelNameUDF
			// 
			this.PlusMinusOutlierLabelNameUDF.FunctionName = "PlusMinusOutlierLabelName";
			this.PlusMinusOutlierLabelNameUDF.IsHidden = true;
			this.PlusMinusOutlierLabelNameUDF.IsMacro = false;
			// 
			// PlusMinusDotYValuesUDF
			// 
			this.PlusMinusDotYValuesUDF.FunctionName = "PlusMinusDotYValues";
			this.PlusMinusDotYValuesUDF.IsHidden = true;
			this.PlusMinusDotYValuesUDF.IsMacro = false;
			// 
			// PlusMinusDifferenceYUDF
			// 
			this.PlusMinusDifferenceYUDF.FunctionName = "PlusMinusDifferenceY";
			this.PlusMinusDifferenceYUDF.IsHidden = true;
			this.PlusMinusDifferenceYUDF.IsMacro = false;
			// 
			// VarianceArea
			// 
			this.VarianceArea.CategoryName = "VarianceAreaCategory";
			this.VarianceArea.FunctionDescriptors.Add(this.AreaPlusMinusUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaXValuesLinesUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaBlanksUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaXValuesUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaPositiveUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaNegativeUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaLabelsUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaLabelsXValuesBaseUpperUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaLabelsXValuesBaseLowerUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaLabelsXValuesComparisonUpperUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaLabelsXValuesComparisonLowerUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.VarianceAreaHighlightsUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.VarianceAreaDifferenceYUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaLabelsXValuesUpperBaseUDF);
			this.VarianceArea.FunctionDescriptors.Add(this.AreaLabelsXValuesLowerBaseUDF);
			// 
			// AreaPlusMinusUDF
			// 
			this.AreaPlusMinusUDF.FunctionName = "AreaPlusMinus";
			this.AreaPlusMinusUDF.IsHidden = true;
			this.AreaPlusMinusUDF.IsMacro = false;
			// 
			// AreaXValuesLinesUDF
			// 
			this.AreaXValuesLinesUDF.FunctionName = "AreaXValuesLines";
			this.AreaXValuesLinesUDF.IsHidden = true;
			this.AreaXValuesLinesUDF.IsMacro = false;
			// 
			// AreaBlanksUDF
			// 
			this.AreaBlanksUDF.FunctionName = "AreaBlanks";
			this.AreaBlanksUDF.IsHidden = true;
			this.AreaBlanksUDF.IsMacro = false;
			// 
			// AreaXValuesUDF
			// 
			this.AreaXValuesUDF.FunctionName = "AreaXValues";
			this.AreaXValuesUDF.IsHidden = true;
			this.AreaXValuesUDF.IsMacro = false;
			// 
			// AreaPositiveUDF
			// 
			this.AreaPositiveUDF.FunctionName = "AreaPositive";
			this.AreaPositiveUDF.IsHidden = true;
			this.AreaPositiveUDF.IsMacro = false;
			// 
			// AreaNegativeUDF
			// 
			this.AreaNegativeUDF.FunctionName = "AreaNegative";
			this.AreaNegativeUDF.IsHidden = true;
			this.AreaNegativeUDF.IsMacro = false;
			// 
			// AreaLabelsUDF
			// 
			this.AreaLabelsUDF.FunctionName = "AreaLabels";
			this.AreaLabelsUDF.IsHidden = true;
			this.AreaLabelsUDF.IsMacro = false;
			// 
			// AreaLabelsXValuesBaseUpperUDF
			// 
			this.AreaLabelsXValuesBaseUpperUDF.FunctionName = "AreaLabelsXValuesBaseUpper";
			this.AreaLabelsXValuesBaseUpperUDF.IsHidden = true;
			this.AreaLabelsXValuesBaseUpperUDF.IsMacro = false;
			// 
			// AreaLabelsXValuesBaseLowerUDF
			// 
			this.AreaLabelsXValuesBaseLowerUDF.FunctionName = "AreaLabelsXValuesBaseLower";
			this.AreaLabelsXValuesBaseLowerUDF.IsHidden = true;
			this.AreaLabelsXValuesBaseLowerUDF.IsMacro = false;
			// 
			// AreaLabelsXValuesComparisonUpperUDF
			// 
			this.AreaLabelsXValuesComparisonUpperUDF.FunctionName = "AreaLabelsXValuesComparisonUpper";
			this.AreaLabelsXValuesComparisonUpperUDF.IsHidden = true;
			this.AreaLabelsXValuesComparisonUpperUDF.IsMacro = false;
			// 
			// AreaLabelsXValuesComparisonLowerUDF
			// 
			this.AreaLabelsXValuesComparisonLowerUDF.FunctionName = "AreaLabelsXValuesComparisonLower";
			this.AreaLabelsXValuesComparisonLowerUDF.IsHidden = true;
			this.AreaLabelsXValuesComparisonLowerUDF.IsMacro = false;
			// 
			// VarianceAreaHighlightsUDF
			// 
			this.VarianceAreaHighlightsUDF.FunctionName = "VarianceAreaHighlights";
			this.VarianceAreaHighlightsUDF.IsHidden = true;
			this.VarianceAreaHighlightsUDF.IsMacro = false;
			// 
			// VarianceAreaDifferenceYUDF
			// 
			this.VarianceAreaDifferenceYUDF.FunctionName = "VarianceAreaDifferenceY";
			this.VarianceAreaDifferenceYUDF.IsHidden = true;
			this.VarianceAreaDifferenceYUDF.IsMacro = false;
			// 
			// AreaLabelsXValuesUpperBaseUDF
			// 
			this.AreaLabelsXValuesUpperBaseUDF.FunctionName = "AreaLabelsXValuesUpperBase";
			this.AreaLabelsXValuesUpperBaseUDF.IsHidden = true;
			this.AreaLabelsXValuesUpperBaseUDF.IsMacro = false;
			// 
			// AreaLabelsXValuesLowerBaseUDF
			// 
			this.AreaLabelsXValuesLowerBaseUDF.FunctionName = "AreaLabelsXValuesLowerBase";
			this.AreaLabelsXValuesLowerBaseUDF.IsHidden = true;
			this.AreaLabelsXValuesLowerBaseUDF.IsMacro = false;
			// 
			// PartToWhole
			// 
			this.PartToWhole.CategoryName = "PartToWhole";
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeMaxUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeMinUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeLegendUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeLegendXValuesUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeSumUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeSumPositiveUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeZerosUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeVerticalLegendUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeVerticalLegendXValuesUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartWholeYValuesUDF);
			this.PartToWhole.FunctionDescriptors.Add(this.PartToWholeDifferenceYUDF);
			// 
			// PartToWholeMaxUDF
			// 
			this.PartToWholeMaxUDF.FunctionName = "PartToWholeMax";
			this.PartToWholeMaxUDF.IsHidden = true;
			this.PartToWholeMaxUDF.IsMacro = false;
			// 
			// PartToWholeMinUDF
			// 
			this.PartToWholeMinUDF.FunctionName = "PartToWholeMin";
			this.PartToWholeMinUDF.IsHidden = true;
			this.PartToWholeMinUDF.IsMacro = false;
			// 
			// PartToWholeLegendUDF
			// 
			this.PartToWholeLegendUDF.FunctionName = "PartToWholeLegend";
			this.PartToWholeLegendUDF.IsHidden = true;
			this.PartToWholeLegendUDF.IsMacro = false;
			// 
			// PartToWholeLegendXValuesUDF
			// 
			this.PartToWholeLegendXValuesUDF.FunctionName = "PartToWholeLegendXValues";
			this.PartToWholeLegendXValuesUDF.IsHidden = true;
			this.PartToWholeLegendXValuesUDF.IsMacro = false;
			// 
			// PartToWholeSumUDF
			// 
			this.PartToWholeSumUDF.FunctionName = "PartToWholeSum";
			this.PartToWholeSumUDF.IsHidden = true;
			this.PartToWholeSumUDF.IsMacro = false;
			// 
			// PartToWholeSumPositiveUDF
			// 
			this.PartToWholeSumPositiveUDF.FunctionName = "PartToWholeSumPositive";
			this.PartToWholeSumPositiveUDF.IsHidden = true;
			this.PartToWholeSumPositiveUDF.IsMacro = false;
			// 
			// PartToWholeZerosUDF
			// 
			this.PartToWholeZerosUDF.FunctionName = "PartToWholeZeros";
			this.PartToWholeZerosUDF.IsHidden = true;
			this.PartToWholeZerosUDF.IsMacro = false;
			// 
			// PartToWholeVerticalLegendUDF
			// 
			this.PartToWholeVerticalLegendUDF.FunctionName = "PartToWholeVerticalLegend";
			this.PartToWholeVerticalLegendUDF.IsHidden = true;
			this.PartToWholeVerticalLegendUDF.IsMacro = false;
			// 
			// PartToWholeVerticalLegendXValuesUDF
			// 
			this.PartToWholeVerticalLegendXValuesUDF.FunctionName = "PartToWholeVerticalLegendXValues";
			this.PartToWholeVerticalLegendXValuesUDF.IsHidden = true;
			this.PartToWholeVerticalLegendXValuesUDF.IsMacro = false;
			// 
			// PartWholeYValuesUDF
			// 
			this.PartWholeYValuesUDF.FunctionName = "PartWholeYValues";
			this.PartWholeYValuesUDF.IsHidden = true;
			this.PartWholeYValuesUDF.IsMacro = false;
			// 
			// PartToWholeDifferenceYUDF
			// 
			this.PartToWholeDifferenceYUDF.FunctionName = "PartToWholeDifferenceY";
			this.PartToWholeDifferenceYUDF.IsHidden = true;
			this.PartToWholeDifferenceYUDF.IsMacro = false;
			// 
			// TimeAndStructure
			// 
			this.TimeAndStructure.CategoryName = "TimeAndStructure";
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureSeriesUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureBaseSeriesUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureMinMaxUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureLabelsUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureLabelsMultipleUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureDotYValuesUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureLineXValuesUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureDelimiterXValuesUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureDelimiterValuesUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructurePointUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructurePointBaseUDF);
			this.TimeAndStructure.FunctionDescriptors.Add(this.TimeAndStructureDifferenceYUDF);
			// 
			// TimeAndStructureSeriesUDF
			// 
			this.TimeAndStructureSeriesUDF.FunctionName = "TimeAndStructureSeries";
			this.TimeAndStructureSeriesUDF.IsHidden = true;
			this.TimeAndStructureSeriesUDF.IsMacro = false;
			// 
			// TimeAndStructureBaseSeriesUDF
			// 
			this.TimeAndStructureBaseSeriesUDF.FunctionName = "TimeAndStructureBaseSeries";
			this.TimeAndStructureBaseSeriesUDF.IsHidden = true;
			this.TimeAndStructureBaseSeriesUDF.IsMacro = false;
			// 
			// TimeAndStructureMinMaxUDF
			// 
			this.TimeAndStructureMinMaxUDF.FunctionName = "TimeAndStructureMinMax";
			this.TimeAndStructureMinMaxUDF.IsHidden = true;
			this.TimeAndStructureMinMaxUDF.IsMacro = false;
			// 
			// TimeAndStructureLabelsUDF
			// 
			this.TimeAndStructureLabelsUDF.FunctionName = "TimeAndStructureLabels";
			this.TimeAndStructureLabelsUDF.IsHidden = true;
			this.TimeAndStructureLabelsUDF.IsMacro = false;
			// 
			// TimeAndStructureLabelsMultipleUDF
			// 
			this.TimeAndStructureLabelsMultipleUDF.FunctionName = "TimeAndStructureLabelsMultiple";
			this.TimeAndStructureLabelsMultipleUDF.IsHidden = true;
			this.TimeAndStructureLabelsMultipleUDF.IsMacro = false;
			// 
			// TimeAndStructureDotYValuesUDF
			// 
			this.TimeAndStructureDotYValuesUDF.FunctionName = "TimeAndStructureDotYValues";
			this.TimeAndStructureDotYValuesUDF.IsHidden = true;
			this.TimeAndStructureDotYValuesUDF.IsMacro = false;
			// 
			// TimeAndStructureLineXValuesUDF
			// 
			this.TimeAndStructureLineXValuesUDF.FunctionName = "TimeAndStructureLineXValues";
			this.TimeAndStructureLineXValuesUDF.IsHidden = true;
			this.TimeAndStructureLineXValuesUDF.IsMacro = false;
			// 
			// TimeAndStructureDelimiterXValuesUDF
			// 
			this.TimeAndStructureDelimiterXValuesUDF.FunctionName = "TimeAndStructureDelimiterXValues";
			this.TimeAndStructureDelimiterXValuesUDF.IsHidden = true;
			this.TimeAndStructureDelimiterXValuesUDF.IsMacro = false;
			// 
			// TimeAndStructureDelimiterValuesUDF
			// 
			this.TimeAndStructureDelimiterValuesUDF.FunctionName = "TimeAndStructureDelimiterValues";
			this.TimeAndStructureDelimiterValuesUDF.IsHidden = true;
			this.TimeAndStructureDelimiterValuesUDF.IsMacro = false;
			// 
			// TimeAndStructurePointUDF
			// 
			this.TimeAndStructurePointUDF.FunctionName = "TimeAndStructurePoint";
			this.TimeAndStructurePointUDF.IsHidden = true;
			this.TimeAndStructurePointUDF.IsMacro = false;
			// 
			// TimeAndStructurePointBaseUDF
			// 
			this.TimeAndStructurePointBaseUDF.FunctionName = "TimeAndStructurePointBase";
			this.TimeAndStructurePointBaseUDF.IsHidden = true;
			this.TimeAndStructurePointBaseUDF.IsMacro = false;
			// 
			// TimeAndStructureDifferenceYUDF
			// 
			this.TimeAndStructureDifferenceYUDF.FunctionName = "TimeAndStructureDifferenceY";
			this.TimeAndStructureDifferenceYUDF.IsHidden = true;
			this.TimeAndStructureDifferenceYUDF.IsMacro = false;
			// 
			// Contribution
			// 
			this.Contribution.CategoryName = "Contribution";
			this.Contribution.FunctionDescriptors.Add(this.ContributionFixUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionPositiveUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionNegativeUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionReversedNegativeUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionReversedPositiveUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionOffsetUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionCumulativeUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionAxisOffsetUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionLabelsPositiveUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionLabelsNegativeUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionLabelsFixPositiveUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionLabelsFixNegativeUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionLabelsValuesUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionAxisOffsetSeriesUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionAxisUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionFirstCumulativeUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionLinesValuesUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionLinesXValuesUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionDifferenceYUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionDifferenceLabelUDF);
			this.Contribution.FunctionDescriptors.Add(this.ContributionMaxAllowedBreakUDF);
			// 
			// ContributionFixUDF
			// 
			this.ContributionFixUDF.FunctionName = "ContributionFix";
			this.ContributionFixUDF.IsHidden = true;
			this.ContributionFixUDF.IsMacro = false;
			// 
			// ContributionPositiveUDF
			// 
			this.ContributionPositiveUDF.FunctionName = "ContributionPositive";
			this.ContributionPositiveUDF.IsHidden = true;
			this.ContributionPositiveUDF.IsMacro = false;
			// 
			// ContributionNegativeUDF
			// 
			this.ContributionNegativeUDF.FunctionName = "ContributionNegative";
			this.ContributionNegativeUDF.IsHidden = true;
			this.ContributionNegativeUDF.IsMacro = false;
			// 
			// ContributionReversedNegativeUDF
			// 
			this.ContributionReversedNegativeUDF.FunctionName = "ContributionReversedNegative";
			this.ContributionReversedNegativeUDF.IsHidden = true;
			this.ContributionReversedNegativeUDF.IsMacro = false;
			// 
			// ContributionReversedPositiveUDF
			// 
			this.ContributionReversedPositiveUDF.FunctionName = "ContributionReversedPositive";
			this.ContributionReversedPositiveUDF.IsHidden = true;
			this.ContributionReversedPositiveUDF.IsMacro = false;
			// 
			// ContributionOffsetUDF
			// 
			this.ContributionOffsetUDF.FunctionName = "ContributionOffset";
			this.ContributionOffsetUDF.IsHidden = true;
			this.ContributionOffsetUDF.IsMacro = false;
			// 
			// ContributionCumulativeUDF
			// 
			this.ContributionCumulativeUDF.FunctionName = "ContributionCumulative";
			this.ContributionCumulativeUDF.IsHidden = true;
			this.ContributionCumulativeUDF.IsMacro = false;
			// 
			// ContributionAxisOffsetUDF
			// 
			this.ContributionAxisOffsetUDF.FunctionName = "ContributionAxisOffset";
			this.ContributionAxisOffsetUDF.IsHidden = true;
			this.ContributionAxisOffsetUDF.IsMacro = false;
			// 
			// ContributionLabelsPositiveUDF
			// 
			this.ContributionLabelsPositiveUDF.FunctionName = "ContributionLabelsPositive";
			this.ContributionLabelsPositiveUDF.IsHidden = true;
			this.ContributionLabelsPositiveUDF.IsMacro = false;
			// 
			// ContributionLabelsNegativeUDF
			// 
			this.ContributionLabelsNegativeUDF.FunctionName = "ContributionLabelsNegative";
			this.ContributionLabelsNegativeUDF.IsHidden = true;
			this.ContributionLabelsNegativeUDF.IsMacro = false;
			// 
			// ContributionLabelsFixPositiveUDF
			// 
			this.ContributionLabelsFixPositiveUDF.FunctionName = "ContributionLabelsFixPositive";
			this.ContributionLabelsFixPositiveUDF.IsHidden = true;
			this.ContributionLabelsFixPositiveUDF.IsMacro = false;
			// 
			// ContributionLabelsFixNegativeUDF
			// 
			this.ContributionLabelsFixNegativeUDF.FunctionName = "ContributionLabelsFixNegative";
			this.ContributionLabelsFixNegativeUDF.IsHidden = true;
			this.ContributionLabelsFixNegativeUDF.IsMacro = false;
			// 
			// ContributionLabelsValuesUDF
			// 
			this.ContributionLabelsValuesUDF.FunctionName = "ContributionLabelsValues";
			this.ContributionLabelsValuesUDF.IsHidden = true;
			this.ContributionLabelsValuesUDF.IsMacro = false;
			// 
			// ContributionAxisOffsetSeriesUDF
			// 
			this.ContributionAxisOffsetSeriesUDF.FunctionName = "ContributionAxisOffsetSeries";
			this.ContributionAxisOffsetSeriesUDF.IsHidden = true;
			this.ContributionAxisOffsetSeriesUDF.IsMacro = false;
			// 
			// ContributionAxisUDF
			// 
			this.ContributionAxisUDF.FunctionName = "ContributionAxis";
			this.ContributionAxisUDF.IsHidden = true;
			this.ContributionAxisUDF.IsMacro = false;
			// 
			// ContributionFirstCumulativeUDF
			// 
			this.ContributionFirstCumulativeUDF.FunctionName = "ContributionFirstCumulative";
			this.ContributionFirstCumulativeUDF.IsHidden = true;
			this.ContributionFirstCumulativeUDF.IsMacro = false;
			// 
			// ContributionLinesValuesUDF
			// 
			this.ContributionLinesValuesUDF.FunctionName = "ContributionLinesValues";
			this.ContributionLinesValuesUDF.IsHidden = true;
			this.ContributionLinesValuesUDF.IsMacro = false;
			// 
			// ContributionLinesXValuesUDF
			// 
			this.ContributionLinesXValuesUDF.FunctionName = "ContributionLinesXValues";
			this.ContributionLinesXValuesUDF.IsHidden = true;
			this.ContributionLinesXValuesUDF.IsMacro = false;
			// 
			// ContributionDifferenceYUDF
			// 
			this.ContributionDifferenceYUDF.FunctionName = "ContributionDifferenceY";
			this.ContributionDifferenceYUDF.IsHidden = true;
			this.ContributionDifferenceYUDF.IsMacro = false;
			// 
			// ContributionDifferenceLabelUDF
			// 
			this.ContributionDifferenceLabelUDF.FunctionName = "ContributionDifferenceLabel";
			this.ContributionDifferenceLabelUDF.IsHidden = true;
			this.ContributionDifferenceLabelUDF.IsMacro = false;
			// 
			// ContributionMaxAllowedBreakUDF
			// 
			this.ContributionMaxAllowedBreakUDF.FunctionName = "ContributionMaxAllowedBreak";
			this.ContributionMaxAllowedBreakUDF.IsHidden = true;
			this.ContributionMaxAllowedBreakUDF.IsMacro = false;
			// 
			// CommonUDFs
			// 
			this.CommonUDFs.CategoryName = "CommonUDFs";
			this.CommonUDFs.FunctionDescriptors.Add(this.DelimiterValuesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.DelimiterXValuesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.CategoriesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MultilevelCategoriesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MaxFromSeriesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MinFromSeriesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.VisibleMaxUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.VisibleMinUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MaxFromScenariosUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MinFromScenariosUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.LabelOffsetUDf);
			this.CommonUDFs.FunctionDescriptors.Add(this.FixedValueSeriesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.DelimiterFromClassXValuesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.SemanticAxisXValuesUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.SemanticAxisUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MaxFromSeriesWithBreakUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MaxInvUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MinInvUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.MinLimitUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.DifferenceXUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.DifferenceYUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.DifferenceLabelYUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.DifferenceLabelUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.AxisUDF);
			this.CommonUDFs.FunctionDescriptors.Add(this.HighlightsUDF);
			// 
			// DelimiterValuesUDF
			// 
			this.DelimiterValuesUDF.FunctionName = "DelimiterValues";
			this.DelimiterValuesUDF.IsHidden = true;
			this.DelimiterValuesUDF.IsMacro = false;
			// 
			// DelimiterXValuesUDF
			// 
			this.DelimiterXValuesUDF.FunctionName = "DelimiterXValues";
			this.DelimiterXValuesUDF.IsHidden = true;
			this.DelimiterXValuesUDF.IsMacro = false;
			// 
			// CategoriesUDF
			// 
			this.CategoriesUDF.FunctionName = "Categories";
			this.CategoriesUDF.IsHidden = true;
			this.CategoriesUDF.IsMacro = false;
			// 
			// MultilevelCategoriesUDF
			// 
			this.MultilevelCategoriesUDF.FunctionName = "MultilevelCategories";
			this.MultilevelCategoriesUDF.IsHidden = true;
			this.MultilevelCategoriesUDF.IsMacro = false;
			// 
			// MaxFromSeriesUDF
			// 
			this.MaxFromSeriesUDF.FunctionName = "MaxFromSeries";
			this.MaxFromSeriesUDF.IsHidden = true;
			this.MaxFromSeriesUDF.IsMacro = false;
			// 
			// MinFromSeriesUDF
			// 
			this.MinFromSeriesUDF.FunctionName = "MinFromSeries";
			this.MinFromSeriesUDF.IsHidden = true;
			this.MinFromSeriesUDF.IsMacro = false;
			// 
			// VisibleMaxUDF
			// 
			this.VisibleMaxUDF.FunctionName = "VisibleMax";
			this.VisibleMaxUDF.IsHidden = true;
			this.VisibleMaxUDF.IsMacro = false;
			// 
			// VisibleMinUDF
			// 
			this.VisibleMinUDF.FunctionName = "VisibleMin";
			this.VisibleMinUDF.IsHidden = true;
			this.VisibleMinUDF.IsMacro = false;
			// 
			// MaxFromScenariosUDF
			// 
			this.MaxFromScenariosUDF.FunctionName = "MaxFromScenarios";
			this.MaxFromScenariosUDF.IsHidden = true;
			this.MaxFromScenariosUDF.IsMacro = false;
			// 
			// MinFromScenariosUDF
			// 
			this.MinFromScenariosUDF.FunctionName = "MinFromScenarios";
			this.MinFromScenariosUDF.IsHidden = true;
			this.MinFromScenariosUDF.IsMacro = false;
			// 
			// LabelOffsetUDf
			// 
			this.LabelOffsetUDf.FunctionName = "LabelOffset";
			this.LabelOffsetUDf.IsHidden = true;
			this.LabelOffsetUDf.IsMacro = false;
			// 
			// FixedValueSeriesUDF
			// 
			this.FixedValueSeriesUDF.FunctionName = "FixedValueSeries";
			this.FixedValueSeriesUDF.IsHidden = true;
			this.FixedValueSeriesUDF.IsMacro = false;
			// 
			// DelimiterFromClassXValuesUDF
			// 
			this.DelimiterFromClassXValuesUDF.FunctionName = "DelimiterFromClassXValues";
			this.DelimiterFromClassXValuesUDF.IsHidden = true;
			this.DelimiterFromClassXValuesUDF.IsMacro = false;
			// 
			// SemanticAxisXValuesUDF
			// 
			this.SemanticAxisXValuesUDF.FunctionName = "SemanticAxisXValues";
			this.SemanticAxisXValuesUDF.IsHidden = true;
			this.SemanticAxisXValuesUDF.IsMacro = false;
			// 
			// SemanticAxisUDF
			// 
			this.SemanticAxisUDF.FunctionName = "SemanticAxis";
			this.SemanticAxisUDF.IsHidden = true;
			this.SemanticAxisUDF.IsMacro = false;
			// 
			// MaxFromSeriesWithBreakUDF
			// 
			this.MaxFromSeriesWithBreakUDF.FunctionName = "MaxFromSeriesWithBreak";
			this.MaxFromSeriesWithBreakUDF.IsHidden = true;
			this.MaxFromSeriesWithBreakUDF.IsMacro = false;
			// 
			// MaxInvUDF
			// 
			this.MaxInvUDF.FunctionName = "MaxInv";
			this.MaxInvUDF.IsHidden = true;
			this.MaxInvUDF.IsMacro = false;
			// 
			// MinInvUDF
			// 
			this.MinInvUDF.FunctionName = "MinInv";
			this.MinInvUDF.IsHidden = true;
			this.MinInvUDF.IsMacro = false;
			// 
			// MinLimitUDF
			// 
			this.MinLimitUDF.FunctionName = "MinLimit";
			this.MinLimitUDF.IsHidden = true;
			this.MinLimitUDF.IsMacro = false;
			// 
			// DifferenceXUDF
			// 
			this.DifferenceXUDF.FunctionName = "DifferenceX";
			this.DifferenceXUDF.IsHidden = true;
			this.DifferenceXUDF.IsMacro = false;
			// 
			// DifferenceYUDF
			// 
			this.DifferenceYUDF.FunctionName = "DifferenceY";
			this.DifferenceYUDF.IsHidden = true;
			this.DifferenceYUDF.IsMacro = false;
			// 
			// DifferenceLabelYUDF
			// 
			this.DifferenceLabelYUDF.FunctionName = "DifferenceLabelY";
			this.DifferenceLabelYUDF.IsHidden = true;
			this.DifferenceLabelYUDF.IsMacro = false;
			// 
			// DifferenceLabelUDF
			// 
			this.DifferenceLabelUDF.FunctionName = "DifferenceLabel";
			this.DifferenceLabelUDF.IsHidden = true;
			this.DifferenceLabelUDF.IsMacro = false;
			// 
			// AxisUDF
			// 
			this.AxisUDF.FunctionName = "Axis";
			this.AxisUDF.IsHidden = true;
			this.AxisUDF.IsMacro = false;
			// 
			// HighlightsUDF
			// 
			this.HighlightsUDF.FunctionName = "Highlights";
			this.HighlightsUDF.IsHidden = true;
			this.HighlightsUDF.IsMacro = false;
			// 
			// Butterfly
			// 
			this.Butterfly.CategoryName = "Butterfly";
			this.Butterfly.FunctionDescriptors.Add(this.ButterflyLegendUDF);
			// 
			// ButterflyLegendUDF
			// 
			this.ButterflyLegendUDF.FunctionName = "ButterflyLegend";
			this.ButterflyLegendUDF.IsHidden = true;
			this.ButterflyLegendUDF.IsMacro = false;
			this.AddinName = "RalteTra Viewer Calculation Engine";
			this.OnInitialize += new System.EventHandler(this.UDFs_OnInitialize);
			this.OnError += new AddinExpress.MSO.ADXError_EventHandler(this.UDFs_OnError);

		}
        #endregion
    }

}
