/*
 * Declares the shared static bookkeeping and the Add-in Express function categories and
 * descriptors of a COM-visible Excel XLL module, as one partial piece of the UDFs class. The three
 * static fields exist once per loaded class and are shared by every module instance. The category
 * and descriptor fields belong to each instance and start as null until something assigns them.
 * Categories and descriptors are declared side by side as independent fields, so nothing in these
 * declarations links a descriptor to a category. The container field is the designer-style holder
 * for components created with the module.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.Core;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO.Compression;
using LogicNP.CryptoLicensing;
using System.Data.SqlClient;
using System.Windows;


namespace MimeRo
{
	/// <summary>
	///   Add-in Express Automation (Excel UDFs) module designer class
	/// </summary>
    [ComVisibleAttribute(true)]
	public partial class UDFs : ADXXLLModule
	{
        /// <summary>
        /// Debug switch shared by the whole module. It is static but neither const nor readonly, so
        /// code can change it at run time. It starts as false each time the class is loaded.
        /// </summary>
        static Boolean DEBUG_UDFS = false;
        /// <summary>
        /// Running tally keyed by string, holding one count per key and kept sorted by the default
        /// string comparer. Add throws ArgumentException for a key that is already present, while
        /// the indexer setter overwrites the existing count. Reading a missing key through the
        /// indexer throws KeyNotFoundException, so a first count for a new key has to be created
        /// rather than read. SortedList does no locking of its own, so calls from several threads
        /// at once need their own coordination.
        /// </summary>
        public static SortedList<string,int> callCount = new SortedList<string,int>();
        /// <summary>
        /// Takes the local clock time when the static fields are initialized, which happens before
        /// any static member is first used. Until something assigns it, it holds that
        /// initialization time rather than the time of a real call. Because DateTime.Now is local
        /// time, a difference taken across a daylight-saving change is off by the shift.
        /// </summary>
        public static DateTime lastUdfCallTime = DateTime.Now;
        #region Add-in Express Automation (Excel UDFs) module's designer generated code

        /// <summary>
        /// Each ADXExcelFunctionCategory field stands for a group and each
        /// ADXExcelFunctionDescriptor field describes one worksheet function. The descriptors that
        /// follow a category are not placed in it by their position in the file.
        /// </summary>
        private ADXExcelFunctionCategory VarianceACT;
        private ADXExcelFunctionDescriptor VarianceActOffsetUDF;
        private ADXExcelFunctionCategory PlusMinus;
        private ADXExcelFunctionDescriptor PlusMinusPositiveUDF;
        private ADXExcelFunctionDescriptor PlusMinusNegativeUDF;
        private ADXExcelFunctionDescriptor PlusMinusZerosUDF;
        private ADXExcelFunctionDescriptor PlusMinusLabelsUDF;
        private ADXExcelFunctionCategory VarianceArea;
        private ADXExcelFunctionDescriptor AreaBlanksUDF;
        private ADXExcelFunctionDescriptor AreaXValuesUDF;
        private ADXExcelFunctionDescriptor AreaPositiveUDF;
        private ADXExcelFunctionDescriptor AreaNegativeUDF;
        private ADXExcelFunctionDescriptor AreaLabelsUDF;
        private ADXExcelFunctionDescriptor AreaLabelsXValuesBaseUpperUDF;
        private ADXExcelFunctionDescriptor AreaLabelsXValuesBaseLowerUDF;
        private ADXExcelFunctionDescriptor AreaLabelsXValuesComparisonUpperUDF;
        private ADXExcelFunctionDescriptor AreaLabelsXValuesComparisonLowerUDF;
        private ADXExcelFunctionDescriptor VarianceACTSeriesUDF;
        private ADXExcelFunctionCategory PartToWhole;
        private ADXExcelFunctionDescriptor PartToWholeMaxUDF;
        private ADXExcelFunctionDescriptor PartToWholeLegendUDF;
        private ADXExcelFunctionDescriptor PartToWholeMinUDF;
        private ADXExcelFunctionDescriptor PartToWholeSumUDF;
        private ADXExcelFunctionDescriptor PartToWholeZerosUDF;
        private ADXExcelFunctionDescriptor PartToWholeSumPositiveUDF;
        private ADXExcelFunctionDescriptor PartToWholeLegendXValuesUDF;
        private ADXExcelFunctionCategory TimeAndStructure;
        private ADXExcelFunctionDescriptor TimeAndStructureSeriesUDF;
        private ADXExcelFunctionCategory Contribution;
        private ADXExcelFunctionDescriptor ContributionFixUDF;
        private ADXExcelFunctionDescriptor ContributionLabelsFixPositiveUDF;
        private ADXExcelFunctionDescriptor ContributionAxisOffsetUDF;
        private ADXExcelFunctionDescriptor ContributionPositiveUDF;
        private ADXExcelFunctionDescriptor ContributionNegativeUDF;
        private ADXExcelFunctionDescriptor ContributionCumulativeUDF;
        private ADXExcelFunctionDescriptor ContributionReversedPositiveUDF;
        private ADXExcelFunctionDescriptor ContributionAxisUDF;
        private ADXExcelFunctionDescriptor ContributionReversedNegativeUDF;
        private ADXExcelFunctionDescriptor ContributionLabelsValuesUDF;
        private ADXExcelFunctionDescriptor ContributionOffsetUDF;
        private ADXExcelFunctionDescriptor ContributionLinesValuesUDF;
        private ADXExcelFunctionDescriptor ContributionLabelsFixNegativeUDF;
        private ADXExcelFunctionDescriptor ContributionAxisOffsetSeriesUDF;
        private ADXExcelFunctionDescriptor ContributionFirstCumulativeUDF;
        private ADXExcelFunctionDescriptor ContributionLinesXValuesUDF;
        /// <summary>
        /// This descriptor and the next two follow the Contribution fields, but their position
        /// gives them no link to that category. Reordering the declarations alone leaves any
        /// grouping unchanged.
        /// </summary>
        private ADXExcelFunctionDescriptor TimeAndStructureLabelsUDF;
        private ADXExcelFunctionDescriptor PlusMinusPositiveLabelsUDF;
        private ADXExcelFunctionCategory CommonUDFs;
        private ADXExcelFunctionDescriptor DelimiterValuesUDF;
        private ADXExcelFunctionDescriptor DelimiterXValuesUDF;
        private ADXExcelFunctionDescriptor CategoriesUDF;
        private ADXExcelFunctionDescriptor MultilevelCategoriesUDF;
        private ADXExcelFunctionDescriptor MaxFromSeriesUDF;
        private ADXExcelFunctionDescriptor MinFromSeriesUDF;
        private ADXExcelFunctionDescriptor VisibleMaxUDF;
        private ADXExcelFunctionDescriptor VisibleMinUDF;
        private ADXExcelFunctionDescriptor MaxFromScenariosUDF;
        private ADXExcelFunctionDescriptor MinFromScenariosUDF;
        private ADXExcelFunctionDescriptor LabelOffsetUDf;
        private ADXExcelFunctionDescriptor FixedValueSeriesUDF;
        private ADXExcelFunctionDescriptor TimeAndStructureBaseSeriesUDF;
        private ADXExcelFunctionDescriptor VarianceACTPositiveUDf;
        private ADXExcelFunctionDescriptor VarianceACTNegativeUDF;
        private ADXExcelFunctionDescriptor VarianceACTDeviationLabelsUDF;
        private ADXExcelFunctionDescriptor VarianceACTDeviationLabelsXValuesUDF;
        private ADXExcelFunctionDescriptor VarianceACTHighlightsUDF;
        private ADXExcelFunctionDescriptor PlusMinusNegativeLabelsUDF;
        private ADXExcelFunctionDescriptor AreaPlusMinusUDF;
        private ADXExcelFunctionDescriptor AreaXValuesLinesUDF;
        private ADXExcelFunctionDescriptor ContributionLabelsPositiveUDF;
        private ADXExcelFunctionDescriptor ContributionLabelsNegativeUDF;
        private ADXExcelFunctionDescriptor TimeAndStructureMinMaxUDF;
        private ADXExcelFunctionDescriptor TimeAndStructureLabelsMultipleUDF;
        private ADXExcelFunctionDescriptor TimeAndStructureDotYValuesUDF;
        private ADXExcelFunctionDescriptor TimeAndStructureLineXValuesUDF;
        private ADXExcelFunctionDescriptor TimeAndStructureDelimiterXValuesUDF;
        private ADXExcelFunctionDescriptor TimeAndStructureDelimiterValuesUDF;
        private ADXExcelFunctionDescriptor ContributionDifferenceYUDF;
        private ADXExcelFunctionDescriptor ContributionDifferenceLabelUDF;
        private ADXExcelFunctionDescriptor ContributionMaxAllowedBreakUDF;
        private ADXExcelFunctionDescriptor DelimiterFromClassXValuesUDF;
        private ADXExcelFunctionDescriptor SemanticAxisXValuesUDF;
        private ADXExcelFunctionDescriptor SemanticAxisUDF;
        /// <summary>
        /// Descriptor fields are ordinary private instance fields, so each module instance has its
        /// own. Calling a member on one before it is assigned throws NullReferenceException.
        /// </summary>
        private ADXExcelFunctionDescriptor MaxFromSeriesWithBreakUDF;
        private ADXExcelFunctionDescriptor MaxInvUDF;
        private ADXExcelFunctionDescriptor MinInvUDF;
        private ADXExcelFunctionDescriptor MinLimitUDF;
        private ADXExcelFunctionDescriptor DifferenceXUDF;
        private ADXExcelFunctionDescriptor DifferenceYUDF;
        private ADXExcelFunctionDescriptor DifferenceLabelYUDF;
        private ADXExcelFunctionDescriptor DifferenceLabelUDF;
        private ADXExcelFunctionDescriptor AxisUDF;
        private ADXExcelFunctionDescriptor VarianceACTHSeriesMaxUDF;
        private ADXExcelFunctionDescriptor VarianceACTHSeriesUDF;
        private ADXExcelFunctionDescriptor VarianceACTHHighlightsUDF;
        private ADXExcelFunctionDescriptor VarianceACTHOffsetUDF;
        private ADXExcelFunctionDescriptor VarianceACTHDeviationOffsetUDF;
        private ADXExcelFunctionDescriptor VarianceACTHDeviationLabelsUDF;
        private ADXExcelFunctionDescriptor VarianceACTHDeviationLabelsXValuesUDF;
        private ADXExcelFunctionDescriptor VarianceActHAxisUDF;
        private ADXExcelFunctionDescriptor VarianceActHAxisXValuesUDF;
        private ADXExcelFunctionDescriptor VarianceActHDifferenceYUDF;
        private ADXExcelFunctionDescriptor PlusMinusOutliersUDF;
        private ADXExcelFunctionDescriptor PlusMinusOutlierLabelUDF;
        private ADXExcelFunctionDescriptor PlusMinusOutlierLabelNameUDF;
        private ADXExcelFunctionDescriptor PlusMinusDotYValuesUDF;
        private ADXExcelFunctionDescriptor PlusMinusDifferenceYUDF;
        private ADXExcelFunctionDescriptor VarianceAreaHighlightsUDF;
        private ADXExcelFunctionDescriptor VarianceAreaDifferenceYUDF;
        private ADXExcelFunctionDescriptor PartToWholeVerticalLegendUDF;
        private ADXExcelFunctionDescriptor PartToWholeVerticalLegendXValuesUDF;
        private ADXExcelFunctionDescriptor PartWholeYValuesUDF;
        private ADXExcelFunctionDescriptor PartToWholeDifferenceYUDF;
        private ADXExcelFunctionDescriptor TimeAndStructurePointUDF;
        private ADXExcelFunctionDescriptor TimeAndStructurePointBaseUDF;
        private ADXExcelFunctionDescriptor TimeAndStructureDifferenceYUDF;
        /// <summary>
        /// Category fields are null until assigned, just like the descriptors. Any descriptor meant
        /// for this group still has to be tied to it outside these declarations.
        /// </summary>
        private ADXExcelFunctionCategory Butterfly;
        private ADXExcelFunctionDescriptor ButterflyLegendUDF;
        private ADXExcelFunctionDescriptor HighlightsUDF;
        private ADXExcelFunctionDescriptor AreaLabelsXValuesUpperBaseUDF;
        private ADXExcelFunctionDescriptor AreaLabelsXValuesLowerBaseUDF;
        /// <summary>
        /// Follows the designer container pattern, in which components created with the module are
        /// collected here so they can be disposed together. Like the other fields it is null until
        /// assigned.
        /// </summary>
        private System.ComponentModel.IContainer components;
		#endregion
    }
}
