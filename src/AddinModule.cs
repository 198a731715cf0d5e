/*
 * Hosts an Excel COM add-in built on Add-in Express: it builds a custom ribbon tab, routes ribbon
 * clicks and Excel application events to the rest of the program, and holds add-in-wide state that
 * other code reaches through CurrentInstance. That state includes styles, visualizations, reports,
 * user settings, the PowerPoint session and the last worksheets seen. Most ribbon handlers log the
 * action and return early when no workbook is open. They then hand work to an exporter, a form or
 * the commenting code. Every Excel event goes through EventHandleWrapper.HandleEvent to a matching
 * handler class. DisableEvents and EnableEvents detach and reattach a subset of those events, so
 * they must be called in matched pairs while IsNewerDocument and IsStaticExportDocument keep the
 * same values.
 */
namespace MimeRo
{
    #region Using directives

    using LogicNP.CryptoLicensing;
    using AddinExpress.MSO;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Controller;
    using Microsoft.Office.Interop.Excel;
    using Excel = Microsoft.Office.Interop.Excel;
    using Microsoft.Office.Interop.PowerPoint;
    using Standards;
    using Settings;
    using ExcelHandlers;
    using System.Collections.Generic;
    using VisualizationLogic;
    using Exporting;
    using Forms.Export;
    using Forms;
    using Localizations;
    using Forms.Help;
    using Forms.Licence;
    using Helpers;
    using EventHandlers = ExcelHandlers.EventHandlers;
    using SharePoint;
    using System.Diagnostics;
    using Reporting;
    using Logging;
    using System.Collections.ObjectModel;

    #endregion Using directives

    /// <summary>
    /// Office finds and loads the add-in through COM using the Guid and ProgId. Changing either
    /// makes registration describe a different add-in.
    /// </summary>
    [
        ComVisible(true),
        Guid("A3F706C2-5D50-4256-915A-0443E5F6FA45"),
        ProgId("MimeRo.AddinModule")
    ]
    public class AddinModule : ADXAddinModule
    {
        public int lastSelectedReport = -1;
        public Boolean disableUdfCalculations = false;
        public DateTime start;
        public DateTime lastUdfCall;
        public bool triggerChartEvents = true;
        public ADXRibbonTab RalteTraRibbon;
        public ADXRibbonGroup StyleGroup;
        public ADXRibbonGroup ReportingGroup;
        public ADXRibbonGroup InfoGroup;
        public ADXRibbonButton About;
        public ADXExcelAppEvents ExcelEvents;
        public ADXRibbonGroup ShareGroup;
        public ADXRibbonButton Print;
        /// <summary>
        /// DefaultStyleCombo_OnAction indexes this list with the dropdown's SelectedItemIndex, so
        /// its order must match the dropdown items one to one.
        /// </summary>
        public ObservableCollection<Standards.Style> Styles { get; set; }
        public ADXRibbonDropDown DefaultStyleCombo;
        public ADXRibbonLabel StyleLabel;
        public ADXRibbonSplitButton Export;
        ADXRibbonMenu ExportOptions;
        public ADXRibbonButton ExportToPowerPoint;
        public ADXRibbonButton ExportToPdf;
        public ADXRibbonButton ExportToWebPage;
        public ADXRibbonButton ExportToPicture;
        ADXRibbonButton ExportToExcel;
        ADXRibbonButton Excel2003Workbook;
        ADXRibbonButton LanguageSelection;
        private ImageList SmallIcons;
        private ImageList BigIcons;
        private ADXRibbonLabel adxRibbonLabel1;
        /// <summary>
        /// While this is true, ExcelEvents_SheetActivate keeps its stored worksheet reference
        /// instead of releasing and replacing it.
        /// </summary>
        public Boolean BeforeClose;
        public List<string> scenarioAliases;
        public Standards.Style defaultStyle;
        /// <summary>
        /// NewPresentation_OnClick sets this field and powerPointApp to null.
        /// </summary>
        public Presentation powerPointPresentation;
        public Microsoft.Office.Interop.PowerPoint.Application powerPointApp;
        ADXRibbonButton ExportToPowerPointWithLinks;
        ADXRibbonGallery Comment;
        ADXRibbonItem adxRibbonItem1;
        private ImageList CommentsIcons;
        private ADXRibbonItem Comment1;
        private ADXRibbonItem Comment2;
        private ADXRibbonItem Comment3;
        private ADXRibbonItem Comment4;
        private ADXRibbonItem Comment5;
        private ADXRibbonItem Comment6;
        private ADXRibbonItem Comment7;
        private ADXRibbonItem Comment8;
        private ADXRibbonItem Comment9;
        private ADXRibbonItem Comment10;
        public Boolean WorksheetMoved;
        ADXRibbonButton NewPresentation;
        public UserSettings userSettings;
        public Dictionary<Int32, VisualizationLogic.Chart> visualizations;
        public Dictionary<Int32, Reporting.Report> reports;
        public List<Ratio> ratios;
        public int dpiX, dpiY;
        public double CurrentZoomRatio;
        public Boolean ProtectedViewDisabled;
        public int ExcelVersion;
        public LogicNP.CryptoLicensing.CryptoLicense license;
        public Boolean showNamedRanges;
        public List<string> MissingStyles;
        public Boolean showStyleLoadError;
        public Boolean versionUpdated;
        public ExcelHandlers.CalculationEngineChecker calculationEngineChecker;
        public string startupLanguage;
        public ADXTaskPane notificationPane;
        /// <summary>
        /// Captured once from the current culture when the module is constructed.
        /// SetCurrentThreadCulture changes only the UI culture, so a language switch does not
        /// change this value.
        /// </summary>
        public NumberFormatInfo CurrentNumberFormatInfo = CultureInfo.CurrentCulture.NumberFormat;
        public VisualizationLogic.Chart lastNonDeactivatedChart;
        /// <summary>
        /// ExcelEvents_SheetDeactivate and ExcelEvents_SheetActivate hold these COM references
        /// between events and release the previous one each time before storing the new one.
        /// </summary>
        public Worksheet LastDeactivatedWorksheet;
        public Worksheet LastActivatedWorksheet;
        public Workbook LastActiveWorkbook;
        private ADXRibbonMenu LanguageMenu;
        private ADXRibbonButton Slovensko;
        private ADXRibbonButton English;
        private ADXRibbonButton Deutsch;
        private ADXBackstageView BackStageEventController;
        private ADXRibbonButton Espanol;
        private ADXRibbonItem PY;
        private ADXRibbonItem ACT;
        private ADXRibbonItem FC;
        private ADXRibbonItem TGT;
        private ADXRibbonItem Delta;
        private ADXRibbonItem Sum;
        private ADXRibbonItem Arrow1;
        private ADXRibbonItem Arrow2;
        private ADXRibbonItem Arrow3;
        private ADXRibbonItem Arrow4;
        private ADXRibbonItem Arrow5;
        private ADXRibbonItem Arrow6;
        private ADXRibbonItem Arrow7;
        private ADXRibbonItem Arrow8;
        private ADXRibbonItem Average;
        private ADXRibbonItem Comment11;
        private ADXRibbonItem Comment12;
        private ADXRibbonItem Dot;
        private ADXRibbonMenu SlideSize;
        private ADXRibbonCheckBox Standard;
        private ADXRibbonCheckBox Widescreen;
        private ADXRibbonButton Hrvatski;
        private ADXRibbonMenuSeparator ExportFormatSeparator;
        private ADXRibbonMenuSeparator ExportOptionsSeparator;
        private ADXRibbonButton Portugese;
        private ADXRibbonButton Russian;
        private ADXRibbonButton Publish;
        public ADXTaskPane staticExportPane;
        private ADXRibbonButton Polski;
        public ADXRibbonButton FullScreen;        
        ADXKeyboardShortcut adxKeyboardShortcutFullScreen;
        private ADXRibbonButton Chinese;
        public ADXRibbonGroup LicenceGroup;
        public ADXRibbonButton Activate;
        public ADXRibbonButton Buy;
        public ADXRibbonButton RemainingDays;
        private ADXRibbonButton Italian;
        private ADXRibbonButton French;
        /// <summary>
        /// ShowFullScreen replaces this on each call, so it refers only to the latest toolbar.
        /// </summary>
        public FullScreenModeToolbar fullScreenToolbar;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Assign through this property rather than the field. The setter reloads scenarioAliases,
        /// and writing defaultStyle directly would leave the aliases stale.
        /// </summary>
        public Standards.Style DefaultStyle
        {
            get { return this.defaultStyle; }
            set
            {
                this.defaultStyle = value;
                this.scenarioAliases = StyleHelpers.LoadScenarioAliases();
            }
        }

        public Boolean IsNewerDocument { get; set; }
        public Boolean IsSharePointDocument { get; set; }
        public Boolean IsStaticExportDocument { get; set; }
        /// <summary>
        /// Visual styles are enabled before InitializeComponent and before any form this add-in
        /// shows, so its dialogs get the themed look.
        /// </summary>
        public AddinModule()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeComponent();
        }
        
        /// <summary>Currently running AddinModule instance.</summary>
        public static new AddinModule CurrentInstance
        { get { return ADXAddinModule.CurrentInstance as AddinModule; } }

        /// <summary>Excel application instance.</summary>
        public Microsoft.Office.Interop.Excel._Application ExcelApp
        { get { return this.HostApplication as Microsoft.Office.Interop.Excel._Application; } }

        #region Add-in Express automatic code

        // Required by Add-in Express - do not modify
        // the methods within this region

        public override System.ComponentModel.IContainer GetContainer()
        {
            // Created lazily, so callers get a container even if InitializeComponent has not run
            // yet.
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        /// <summary>
        /// regasm calls these two static methods when the assembly is registered or unregistered.
        /// They hand the work to Add-in Express.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(System.Type t)
        { ADXAddinModule.ADXRegister(t); }

        [ComUnregisterFunction()]
        public static void AddinUnregister(System.Type t)
        { ADXAddinModule.ADXUnregister(t); }

        /// <summary>
        /// Builds the ribbon tree, image lists, task panes and event wiring. Each Image number is a
        /// position in the named ImageList. The comment gallery holds 28 items laid out as 4
        /// columns by 7 rows. The SmallIcons indices of the language buttons are the same ones
        /// SetCurrentThreadCulture assigns to the language menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.RalteTraRibbon = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.ReportingGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.Comment = new AddinExpress.MSO.ADXRibbonGallery(this.components);
            this.BigIcons = new System.Windows.Forms.ImageList(this.components);
            this.Comment1 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.CommentsIcons = new System.Windows.Forms.ImageList(this.components);
            this.Comment2 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment3 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment4 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment5 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment6 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment7 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment8 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment9 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment10 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment11 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Comment12 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.PY = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.ACT = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.FC = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.TGT = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Delta = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Sum = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Average = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Dot = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Arrow1 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Arrow2 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Arrow3 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Arrow4 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Arrow5 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Arrow6 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Arrow7 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.Arrow8 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.SmallIcons = new System.Windows.Forms.ImageList(this.components);
            this.ShareGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.FullScreen = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Export = new AddinExpress.MSO.ADXRibbonSplitButton(this.components);
            this.ExportOptions = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.ExportFormatSeparator = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.ExportToPowerPoint = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ExportToPowerPointWithLinks = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ExportToPdf = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ExportToWebPage = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ExportToPicture = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ExportToExcel = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ExportOptionsSeparator = new AddinExpress.MSO.ADXRibbonMenuSeparator(this.components);
            this.Excel2003Workbook = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.NewPresentation = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.SlideSize = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.Standard = new AddinExpress.MSO.ADXRibbonCheckBox(this.components);
            this.Widescreen = new AddinExpress.MSO.ADXRibbonCheckBox(this.components);
            this.Publish = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Print = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.StyleGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.StyleLabel = new AddinExpress.MSO.ADXRibbonLabel(this.components);
            this.DefaultStyleCombo = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
            this.InfoGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.LanguageMenu = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.Slovensko = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.English = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Deutsch = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Espanol = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Hrvatski = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Portugese = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Russian = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Polski = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Chinese = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Italian = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.French = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.About = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.LicenceGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.RemainingDays = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Buy = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.Activate = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ExcelEvents = new AddinExpress.MSO.ADXExcelAppEvents(this.components);
            this.LanguageSelection = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonLabel1 = new AddinExpress.MSO.ADXRibbonLabel(this.components);
            this.adxRibbonItem1 = new AddinExpress.MSO.ADXRibbonItem(this.components);
            this.notificationPane = new AddinExpress.MSO.ADXTaskPane(this.components);
            this.BackStageEventController = new AddinExpress.MSO.ADXBackstageView(this.components);
            this.staticExportPane = new AddinExpress.MSO.ADXTaskPane(this.components);
            this.adxKeyboardShortcutFullScreen = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
            resources.ApplyResources(this.RalteTraRibbon, "RalteTraRibbon");

            // 
            // RalteTraRibbon
            // 
            this.RalteTraRibbon.Controls.Add(this.ReportingGroup);
            this.RalteTraRibbon.Controls.Add(this.ShareGroup);
            this.RalteTraRibbon.Controls.Add(this.StyleGroup);
            this.RalteTraRibbon.Controls.Add(this.InfoGroup);
            this.RalteTraRibbon.Controls.Add(this.LicenceGroup);
            this.RalteTraRibbon.Id = "adxRibbonTab_25d4fef27c8147268f01f889c085ad89";
            this.RalteTraRibbon.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.ReportingGroup, "ReportingGroup");
            this.ReportingGroup.Controls.Add(this.Comment);
            this.ReportingGroup.Id = "adxRibbonGroup_2bff97cad74d4096ba9ffb45ec7d839e";
            this.ReportingGroup.Image = 14;
            this.ReportingGroup.ImageList = this.SmallIcons;
            this.ReportingGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ReportingGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.Comment, "Comment");
            this.Comment.Columns = 4;
            this.Comment.Id = "adxRibbonGallery_171d96c7d6ed4b4da7a05e4db4f53147";
            this.Comment.Image = 13;
            this.Comment.ImageList = this.BigIcons;
            this.Comment.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Comment.ItemHeight = 32;
            this.Comment.Items.Add(this.Comment1);
            this.Comment.Items.Add(this.Comment2);
            this.Comment.Items.Add(this.Comment3);
            this.Comment.Items.Add(this.Comment4);
            this.Comment.Items.Add(this.Comment5);
            this.Comment.Items.Add(this.Comment6);
            this.Comment.Items.Add(this.Comment7);
            this.Comment.Items.Add(this.Comment8);
            this.Comment.Items.Add(this.Comment9);
            this.Comment.Items.Add(this.Comment10);
            this.Comment.Items.Add(this.Comment11);
            this.Comment.Items.Add(this.Comment12);
            this.Comment.Items.Add(this.PY);
            this.Comment.Items.Add(this.ACT);
            this.Comment.Items.Add(this.FC);
            this.Comment.Items.Add(this.TGT);
            this.Comment.Items.Add(this.Delta);
            this.Comment.Items.Add(this.Sum);
            this.Comment.Items.Add(this.Average);
            this.Comment.Items.Add(this.Dot);
            this.Comment.Items.Add(this.Arrow1);
            this.Comment.Items.Add(this.Arrow2);
            this.Comment.Items.Add(this.Arrow3);
            this.Comment.Items.Add(this.Arrow4);
            this.Comment.Items.Add(this.Arrow5);
            this.Comment.Items.Add(this.Arrow6);
            this.Comment.Items.Add(this.Arrow7);
            this.Comment.Items.Add(this.Arrow8);
            this.Comment.ItemWidth = 32;
            this.Comment.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Comment.Rows = 7;
            this.Comment.ShowItemCaption = false;
            this.Comment.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.Comment.OnAction += new AddinExpress.MSO.ADXRibbonOnActionSelected_EventHandler(this.Comment_OnAction);

            // 
            // BigIcons
            // 
            this.BigIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("BigIcons.ImageStream")));
            this.BigIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.BigIcons.Images.SetKeyName(0, "Ikone Excel 07-05.png");
            this.BigIcons.Images.SetKeyName(1, "1 Structure.png");
            this.BigIcons.Images.SetKeyName(2, "1 Time.png");
            this.BigIcons.Images.SetKeyName(3, "1 PartWhole.png");
            this.BigIcons.Images.SetKeyName(4, "1 Variance.png");
            this.BigIcons.Images.SetKeyName(5, "1 Contribution.png");
            this.BigIcons.Images.SetKeyName(6, "Ikone Excel 07-12.png");
            this.BigIcons.Images.SetKeyName(7, "Ikone Excel 07-13.png");
            this.BigIcons.Images.SetKeyName(8, "4 EditStyle.png");
            this.BigIcons.Images.SetKeyName(9, "2 Scale2.png");
            this.BigIcons.Images.SetKeyName(10, "Ikone Excel 07-17.png");
            this.BigIcons.Images.SetKeyName(11, "2 Align.png");
            this.BigIcons.Images.SetKeyName(12, "5 Key.png");
            this.BigIcons.Images.SetKeyName(13, "2 Comment.png");
            this.BigIcons.Images.SetKeyName(14, "2 AddPage.png");
            this.BigIcons.Images.SetKeyName(15, "3 Publish.png");
            this.BigIcons.Images.SetKeyName(16, "3 Present2.png");
            resources.ApplyResources(this.Comment1, "Comment1");
            this.Comment1.Id = "adxRibbonItem_eaf8351e126a4f4fb886e43e25bd9280";
            this.Comment1.Image = 0;
            this.Comment1.ImageList = this.CommentsIcons;
            this.Comment1.ImageTransparentColor = System.Drawing.Color.Transparent;

            // 
            // CommentsIcons
            // 
            this.CommentsIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("CommentsIcons.ImageStream")));
            this.CommentsIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.CommentsIcons.Images.SetKeyName(0, "Comment1.png");
            this.CommentsIcons.Images.SetKeyName(1, "Comment2.png");
            this.CommentsIcons.Images.SetKeyName(2, "Comment3.png");
            this.CommentsIcons.Images.SetKeyName(3, "Comment4.png");
            this.CommentsIcons.Images.SetKeyName(4, "Comment5.png");
            this.CommentsIcons.Images.SetKeyName(5, "Comment6.png");
            this.CommentsIcons.Images.SetKeyName(6, "Comment7.png");
            this.CommentsIcons.Images.SetKeyName(7, "Comment8.png");
            this.CommentsIcons.Images.SetKeyName(8, "Comment9.png");
            this.CommentsIcons.Images.SetKeyName(9, "Comment10.png");
            this.CommentsIcons.Images.SetKeyName(10, "Oval.png");
            this.CommentsIcons.Images.SetKeyName(11, "Textbox.png");
            this.CommentsIcons.Images.SetKeyName(12, "ArrowLeft.png");
            this.CommentsIcons.Images.SetKeyName(13, "ArrowUp.png");
            this.CommentsIcons.Images.SetKeyName(14, "ArrowRight.png");
            this.CommentsIcons.Images.SetKeyName(15, "ArrowDown.png");
            this.CommentsIcons.Images.SetKeyName(16, "ArrowTopLeft.png");
            this.CommentsIcons.Images.SetKeyName(17, "ArrowTopRight.png");
            this.CommentsIcons.Images.SetKeyName(18, "ArrowBottomRight.png");
            this.CommentsIcons.Images.SetKeyName(19, "ArrowBottomLeft.png");
            this.CommentsIcons.Images.SetKeyName(20, "SymbolDelta.png");
            this.CommentsIcons.Images.SetKeyName(21, "SymbolSum.png");
            this.CommentsIcons.Images.SetKeyName(22, "SymbolAverage.png");
            this.CommentsIcons.Images.SetKeyName(23, "SymbolDot.png");
            this.CommentsIcons.Images.SetKeyName(24, "ScenarioAC.png");
            this.CommentsIcons.Images.SetKeyName(25, "ScenarioFC.png");
            this.CommentsIcons.Images.SetKeyName(26, "ScenarioPY.png");
            this.CommentsIcons.Images.SetKeyName(27, "ScenarioBU.png");
            resources.ApplyResources(this.Comment2, "Comment2");
            this.Comment2.Id = "adxRibbonItem_3f6444278a764a43959498044e9df31e";
            this.Comment2.Image = 1;
            this.Comment2.ImageList = this.CommentsIcons;
            this.Comment2.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment3, "Comment3");
            this.Comment3.Id = "adxRibbonItem_d270514033964796b56311aef1731cd4";
            this.Comment3.Image = 2;
            this.Comment3.ImageList = this.CommentsIcons;
            this.Comment3.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment4, "Comment4");
            this.Comment4.Id = "adxRibbonItem_7c88956ef21c42849529254bcc1db52b";
            this.Comment4.Image = 3;
            this.Comment4.ImageList = this.CommentsIcons;
            this.Comment4.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment5, "Comment5");
            this.Comment5.Id = "adxRibbonItem_e1b3a9a3df3840fd83a4b1da1f9c5acd";
            this.Comment5.Image = 4;
            this.Comment5.ImageList = this.CommentsIcons;
            this.Comment5.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment6, "Comment6");
            this.Comment6.Id = "adxRibbonItem_26b94e59f6694946bdc9b1a00d751677";
            this.Comment6.Image = 5;
            this.Comment6.ImageList = this.CommentsIcons;
            this.Comment6.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment7, "Comment7");
            this.Comment7.Id = "adxRibbonItem_768e3fe17ebb4cedbfe7aba5fb6b1afd";
            this.Comment7.Image = 6;
            this.Comment7.ImageList = this.CommentsIcons;
            this.Comment7.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment8, "Comment8");
            this.Comment8.Id = "adxRibbonItem_be74743b642544fea782c775cfc63236";
            this.Comment8.Image = 7;
            this.Comment8.ImageList = this.CommentsIcons;
            this.Comment8.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment9, "Comment9");
            this.Comment9.Id = "adxRibbonItem_f554638c084841be85873930d64b8149";
            this.Comment9.Image = 8;
            this.Comment9.ImageList = this.CommentsIcons;
            this.Comment9.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment10, "Comment10");
            this.Comment10.Id = "adxRibbonItem_54ff2e2d87bd41e6b1a4331fed502856";
            this.Comment10.Image = 9;
            this.Comment10.ImageList = this.CommentsIcons;
            this.Comment10.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment11, "Comment11");
            this.Comment11.Id = "adxRibbonItem_157383a88a17411cb892070452482693";
            this.Comment11.Image = 10;
            this.Comment11.ImageList = this.CommentsIcons;
            this.Comment11.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Comment12, "Comment12");
            this.Comment12.Id = "adxRibbonItem_eb435b8f95ea43ab90d88cddb93c731c";
            this.Comment12.Image = 11;
            this.Comment12.ImageList = this.CommentsIcons;
            this.Comment12.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.PY, "PY");
            this.PY.Id = "adxRibbonItem_6a67dbb9870646b38a647907473fef6c";
            this.PY.Image = 26;
            this.PY.ImageList = this.CommentsIcons;
            this.PY.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.ACT, "ACT");
            this.ACT.Id = "adxRibbonItem_173274316c9c414f8f8ef35855b8fa67";
            this.ACT.Image = 24;
            this.ACT.ImageList = this.CommentsIcons;
            this.ACT.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.FC, "FC");
            this.FC.Id = "adxRibbonItem_18df8f811ce44ae1bbcc919a34b58ee0";
            this.FC.Image = 25;
            this.FC.ImageList = this.CommentsIcons;
            this.FC.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.TGT, "TGT");
            this.TGT.Id = "adxRibbonItem_d0a86f2c350c4d6c87f32a27818657e0";
            this.TGT.Image = 27;
            this.TGT.ImageList = this.CommentsIcons;
            this.TGT.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Delta, "Delta");
            this.Delta.Id = "adxRibbonItem_fcec34ca53d94cb9934efbcbd47b5ab4";
            this.Delta.Image = 20;
            this.Delta.ImageList = this.CommentsIcons;
            this.Delta.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Sum, "Sum");
            this.Sum.Id = "adxRibbonItem_4be7f77b8baa47e2af2e12891902c502";
            this.Sum.Image = 21;
            this.Sum.ImageList = this.CommentsIcons;
            this.Sum.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Average, "Average");
            this.Average.Id = "adxRibbonItem_dcb781b62bb045e3991bb85ce385b566";
            this.Average.Image = 22;
            this.Average.ImageList = this.CommentsIcons;
            this.Average.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Dot, "Dot");
            this.Dot.Id = "adxRibbonItem_14c93ae0454542ebab0d2be60672b364";
            this.Dot.Image = 23;
            this.Dot.ImageList = this.CommentsIcons;
            this.Dot.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Arrow1, "Arrow1");
            this.Arrow1.Id = "adxRibbonItem_59f783fc18404cc8bf1d831019260339";
            this.Arrow1.Image = 12;
            this.Arrow1.ImageList = this.CommentsIcons;
            this.Arrow1.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Arrow2, "Arrow2");
            this.Arrow2.Id = "adxRibbonItem_53707c040a034558a4b6c6e21835e42b";
            this.Arrow2.Image = 13;
            this.Arrow2.ImageList = this.CommentsIcons;
            this.Arrow2.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Arrow3, "Arrow3");
            this.Arrow3.Id = "adxRibbonItem_934b04fe639841d7a98772a27e67a82e";
            this.Arrow3.Image = 14;
            this.Arrow3.ImageList = this.CommentsIcons;
            this.Arrow3.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Arrow4, "Arrow4");
            this.Arrow4.Id = "adxRibbonItem_1ebce9b4c41f4c4c8a21c6fafad055d0";
            this.Arrow4.Image = 15;
            this.Arrow4.ImageList = this.CommentsIcons;
            this.Arrow4.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Arrow5, "Arrow5");
            this.Arrow5.Id = "adxRibbonItem_d62efbc1f8f04943a27ec93642a3d940";
            this.Arrow5.Image = 16;
            this.Arrow5.ImageList = this.CommentsIcons;
            this.Arrow5.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Arrow6, "Arrow6");
            this.Arrow6.Id = "adxRibbonItem_e484a741c3054df6b9d8770ab17a25af";
            this.Arrow6.Image = 17;
            this.Arrow6.ImageList = this.CommentsIcons;
            this.Arrow6.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Arrow7, "Arrow7");
            this.Arrow7.Id = "adxRibbonItem_5bdfa61e45024203b174906eabe97394";
            this.Arrow7.Image = 18;
            this.Arrow7.ImageList = this.CommentsIcons;
            this.Arrow7.ImageTransparentColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Arrow8, "Arrow8");
            this.Arrow8.Id = "adxRibbonItem_6ac5f937ded94fe4a83d57a222507737";
            this.Arrow8.Image = 19;
            this.Arrow8.ImageList = this.CommentsIcons;
            this.Arrow8.ImageTransparentColor = System.Drawing.Color.Transparent;

            // 
            // SmallIcons
            // 
            this.SmallIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("SmallIcons.ImageStream")));
            this.SmallIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.SmallIcons.Images.SetKeyName(0, "5 Language-DE.png");
            this.SmallIcons.Images.SetKeyName(1, "5 Language-EN.png");
            this.SmallIcons.Images.SetKeyName(2, "5 Language-SL.png");
            this.SmallIcons.Images.SetKeyName(3, "5 About.png");
            this.SmallIcons.Images.SetKeyName(4, "5 Help2.png");
            this.SmallIcons.Images.SetKeyName(5, "5 HelpGettingStarted.png");
            this.SmallIcons.Images.SetKeyName(6, "UserManual.png");
            this.SmallIcons.Images.SetKeyName(7, "5 Language-ES.png");
            this.SmallIcons.Images.SetKeyName(8, "5 Language-HR.png");
            this.SmallIcons.Images.SetKeyName(9, "5 Language-PT.png");
            this.SmallIcons.Images.SetKeyName(10, "5 Language-RU.png");
            this.SmallIcons.Images.SetKeyName(11, "5 HelpSupportCenter.png");
            this.SmallIcons.Images.SetKeyName(12, "5 Language-PL.png");
            this.SmallIcons.Images.SetKeyName(13, "Group-Info.png");
            this.SmallIcons.Images.SetKeyName(14, "Group-2Report.png");
            this.SmallIcons.Images.SetKeyName(15, "Group-Standards.png");
            this.SmallIcons.Images.SetKeyName(16, "Group-1Visualize.png");
            this.SmallIcons.Images.SetKeyName(17, "5 Language-ZH.png");
            this.SmallIcons.Images.SetKeyName(18, "2 ScaleScaledGroup2.png");
            this.SmallIcons.Images.SetKeyName(19, "2 ScaleSmallMultiples.png");
            this.SmallIcons.Images.SetKeyName(20, "2 ScaleUngroup.png");
            this.SmallIcons.Images.SetKeyName(21, "3 ExportToPDF2.png");
            this.SmallIcons.Images.SetKeyName(22, "3 ExportToPPT.png");
            this.SmallIcons.Images.SetKeyName(23, "3 ExportToPPTLinks2.png");
            this.SmallIcons.Images.SetKeyName(24, "6 Progress1.png");
            this.SmallIcons.Images.SetKeyName(25, "6 Progress2.png");
            this.SmallIcons.Images.SetKeyName(26, "6 Progress3.png");
            this.SmallIcons.Images.SetKeyName(27, "6 Progress4.png");
            this.SmallIcons.Images.SetKeyName(28, "6 Progress5.png");
            this.SmallIcons.Images.SetKeyName(29, "6 ShoppingCart.png");
            this.SmallIcons.Images.SetKeyName(30, "5 Key 16x16.png");
            this.SmallIcons.Images.SetKeyName(31, "5 Language-IT.png");
            this.SmallIcons.Images.SetKeyName(32, "5 Language-FR.png");
            resources.ApplyResources(this.ShareGroup, "ShareGroup");
            this.ShareGroup.Controls.Add(this.FullScreen);
            this.ShareGroup.Controls.Add(this.Export);
            this.ShareGroup.Controls.Add(this.Publish);
            this.ShareGroup.Controls.Add(this.Print);
            this.ShareGroup.Id = "adxRibbonGroup_cf8cb0ed1e6541e8809f72eef1424df6";
            this.ShareGroup.ImageMso = "SlideShowFromCurrent";
            this.ShareGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ShareGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.FullScreen, "FullScreen");
            this.FullScreen.Id = "adxRibbonButton_973f445312844e2da7db2280cbdf4a7c";
            this.FullScreen.Image = 16;
            this.FullScreen.ImageList = this.BigIcons;
            this.FullScreen.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.FullScreen.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.FullScreen.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.FullScreen.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.FullScreen_OnClick);
            resources.ApplyResources(this.Export, "Export");

            // 
            // Export
            // 
            this.Export.Controls.Add(this.ExportOptions);
            this.Export.Id = "adxRibbonSplitButton_975777a2bf2f4971a3bede3c5bc53b8f";
            this.Export.ImageMso = "SlideShowFromCurrent";
            this.Export.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Export.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Export.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.Export.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ExportToPowerPoint_OnClick);

            // 
            // ExportOptions
            // 
            this.ExportOptions.Controls.Add(this.ExportFormatSeparator);
            this.ExportOptions.Controls.Add(this.ExportToPowerPoint);
            this.ExportOptions.Controls.Add(this.ExportToPowerPointWithLinks);
            this.ExportOptions.Controls.Add(this.ExportToPdf);
            this.ExportOptions.Controls.Add(this.ExportToWebPage);
            this.ExportOptions.Controls.Add(this.ExportToPicture);
            this.ExportOptions.Controls.Add(this.ExportToExcel);
            this.ExportOptions.Controls.Add(this.ExportOptionsSeparator);
            this.ExportOptions.Controls.Add(this.Excel2003Workbook);
            this.ExportOptions.Controls.Add(this.NewPresentation);
            this.ExportOptions.Controls.Add(this.SlideSize);
            this.ExportOptions.Id = "adxRibbonMenu_688c3eead01c4fb5a781e8e51d47002f";
            this.ExportOptions.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportOptions.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.ExportFormatSeparator, "ExportFormatSeparator");
            this.ExportFormatSeparator.Id = "adxRibbonMenuSeparator_40227e5563724694ad5a2c4095ecf734";
            this.ExportFormatSeparator.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.ExportToPowerPoint, "ExportToPowerPoint");
            this.ExportToPowerPoint.Id = "adxRibbonButton_c631ea0261de455997380c63e167d9c1";
            this.ExportToPowerPoint.Image = 22;
            this.ExportToPowerPoint.ImageList = this.SmallIcons;
            this.ExportToPowerPoint.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportToPowerPoint.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExportToPowerPoint.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ExportToPowerPoint_OnClick);
            resources.ApplyResources(this.ExportToPowerPointWithLinks, "ExportToPowerPointWithLinks");
            this.ExportToPowerPointWithLinks.Id = "adxRibbonButton_178b528444b24534b45ee6aa92748957";
            this.ExportToPowerPointWithLinks.Image = 23;
            this.ExportToPowerPointWithLinks.ImageList = this.SmallIcons;
            this.ExportToPowerPointWithLinks.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportToPowerPointWithLinks.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExportToPowerPointWithLinks.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ExporToPowerPointWithLinks_OnClick);
            resources.ApplyResources(this.ExportToPdf, "ExportToPdf");
            this.ExportToPdf.Id = "adxRibbonButton_6b1b3f727a7c4e6880960afc3c3c1e8c";
            this.ExportToPdf.Image = 21;
            this.ExportToPdf.ImageList = this.SmallIcons;
            this.ExportToPdf.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportToPdf.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExportToPdf.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ExportToPdf_OnClick);
            resources.ApplyResources(this.ExportToWebPage, "ExportToWebPage");
            this.ExportToWebPage.Enabled = false;
            this.ExportToWebPage.Id = "adxRibbonButton_5afa293501fc45b992f85cfcbde09596";
            this.ExportToWebPage.ImageMso = "ExportHtmlDocument";
            this.ExportToWebPage.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportToWebPage.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExportToWebPage.Visible = false;
            resources.ApplyResources(this.ExportToPicture, "ExportToPicture");
            this.ExportToPicture.Enabled = false;
            this.ExportToPicture.Id = "adxRibbonButton_ff85ea16b6c34e939fa6405c579a46ce";
            this.ExportToPicture.ImageMso = "PictureInsertFromFilePowerPoint";
            this.ExportToPicture.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportToPicture.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExportToPicture.Visible = false;
            resources.ApplyResources(this.ExportToExcel, "ExportToExcel");
            this.ExportToExcel.Id = "adxRibbonButton_170925aefac848d4aaaf5eed044ebf56";
            this.ExportToExcel.ImageMso = "ExportExcel";
            this.ExportToExcel.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.ExportToExcel.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.ExportToExcel.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.ExportToExcel_OnClick);
            resources.ApplyResources(this.ExportOptionsSeparator, "ExportOptionsSeparator");
            this.ExportOptionsSeparator.Id = "adxRibbonMenuSeparator_86ca366b040741e784fd79c02c2a45a8";
            this.ExportOptionsSeparator.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.Excel2003Workbook, "Excel2003Workbook");
            this.Excel2003Workbook.Enabled = false;
            this.Excel2003Workbook.Id = "adxRibbonButton_b2ce0407edef4fa39d1a79e600d9c9dd";
            this.Excel2003Workbook.ImageMso = "ExportExcel";
            this.Excel2003Workbook.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Excel2003Workbook.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Excel2003Workbook.Visible = false;
            resources.ApplyResources(this.NewPresentation, "NewPresentation");
            this.NewPresentation.Id = "adxRibbonButton_2b48d23253374acb9003b995e7cc7a4c";
            this.NewPresentation.ImageMso = "SlideShowFromCurrent";
            this.NewPresentation.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.NewPresentation.Pressed = true;
            this.NewPresentation.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.NewPresentation.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.NewPresentation_OnClick);
            resources.ApplyResources(this.SlideSize, "SlideSize");

            // 
            // SlideSize
            // 
            this.SlideSize.Controls.Add(this.Standard);
            this.SlideSize.Controls.Add(this.Widescreen);
            this.SlideSize.Id = "adxRibbonMenu_ddf485f3bd774faa95fcee0ee648d4b8";
            this.SlideSize.ImageMso = "PowerPointPageSetup";
            this.SlideSize.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.SlideSize.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.Standard, "Standard");
            this.Standard.Id = "adxRibbonCheckBox_4eab2430a71f4b2c8bd576565d364b6f";
            this.Standard.Pressed = true;
            this.Standard.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Standard.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Standard_OnClick);
            resources.ApplyResources(this.Widescreen, "Widescreen");
            this.Widescreen.Id = "adxRibbonCheckBox_0fc87ed52e824a7ea10ca2d7721b1235";
            this.Widescreen.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Widescreen.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Widescreen_OnClick);
            resources.ApplyResources(this.Publish, "Publish");
            this.Publish.Id = "adxRibbonButton_508fec4c4a084eaf8971d058033c4f77";
            this.Publish.Image = 15;
            this.Publish.ImageList = this.BigIcons;
            this.Publish.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Publish.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Publish.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.Publish.Visible = false;
            this.Publish.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.SharePointPublish_OnClick);
            resources.ApplyResources(this.Print, "Print");
            this.Print.Id = "adxRibbonButton_90da1e2617e348bd8f2b376db87635b6";
            this.Print.ImageMso = "FilePrint";
            this.Print.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Print.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Print.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
            this.Print.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Print_OnClick);
            resources.ApplyResources(this.StyleGroup, "StyleGroup");
            this.StyleGroup.Controls.Add(this.StyleLabel);
            this.StyleGroup.Controls.Add(this.DefaultStyleCombo);
            this.StyleGroup.Id = "adxRibbonGroup_d59b6cdfa920401a87f6937a4ff06ede";
            this.StyleGroup.Image = 15;
            this.StyleGroup.ImageList = this.SmallIcons;
            this.StyleGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.StyleGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.StyleLabel, "StyleLabel");
            this.StyleLabel.Id = "adxRibbonLabel_380703ba90014cf1af3e49b1ac807a05";
            this.StyleLabel.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.DefaultStyleCombo, "DefaultStyleCombo");
            this.DefaultStyleCombo.Id = "adxRibbonDropDown_f947e34997c345f0ac6ebd51f0e73d98";
            this.DefaultStyleCombo.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.DefaultStyleCombo.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.DefaultStyleCombo.SelectedItemIndex = 0;
            this.DefaultStyleCombo.ShowCaption = false;
            this.DefaultStyleCombo.OnAction += new AddinExpress.MSO.ADXRibbonOnActionSelected_EventHandler(this.DefaultStyleCombo_OnAction);
            resources.ApplyResources(this.InfoGroup, "InfoGroup");
            this.InfoGroup.Controls.Add(this.LanguageMenu);
            this.InfoGroup.Controls.Add(this.About);
            this.InfoGroup.Id = "adxRibbonGroup_1a4bd76021a2499a9fbb05eea18813da";
            this.InfoGroup.Image = 13;
            this.InfoGroup.ImageList = this.SmallIcons;
            this.InfoGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.InfoGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.LanguageMenu, "LanguageMenu");
            this.LanguageMenu.Controls.Add(this.Slovensko);
            this.LanguageMenu.Controls.Add(this.English);
            this.LanguageMenu.Controls.Add(this.Deutsch);
            this.LanguageMenu.Controls.Add(this.Espanol);
            this.LanguageMenu.Controls.Add(this.Hrvatski);
            this.LanguageMenu.Controls.Add(this.Portugese);
            this.LanguageMenu.Controls.Add(this.Russian);
            this.LanguageMenu.Controls.Add(this.Polski);
            this.LanguageMenu.Controls.Add(this.Chinese);
            this.LanguageMenu.Controls.Add(this.Italian);
            this.LanguageMenu.Controls.Add(this.French);
            this.LanguageMenu.Id = "adxRibbonMenu_2ee3ccdaf29d49f7bb8f5de58fb08cc3";
            this.LanguageMenu.Image = 0;
            this.LanguageMenu.ImageList = this.SmallIcons;
            this.LanguageMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.LanguageMenu.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.Slovensko, "Slovensko");
            this.Slovensko.Id = "adxRibbonButton_a690b62b1d4c444b8c70db2146d00284";
            this.Slovensko.Image = 2;
            this.Slovensko.ImageList = this.SmallIcons;
            this.Slovensko.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Slovensko.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Slovensko.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Slovensko_OnClick);
            resources.ApplyResources(this.English, "English");
            this.English.Id = "adxRibbonButton_5da3e03e2dc3456c97525e6f506b4cd5";
            this.English.Image = 1;
            this.English.ImageList = this.SmallIcons;
            this.English.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.English.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.English.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.English_OnClick);
            resources.ApplyResources(this.Deutsch, "Deutsch");
            this.Deutsch.Id = "adxRibbonButton_afbf16ca18994b4a8cf7fe070bd5fe8f";
            this.Deutsch.Image = 0;
            this.Deutsch.ImageList = this.SmallIcons;
            this.Deutsch.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Deutsch.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Deutsch.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Deutch_OnClick);
            resources.ApplyResources(this.Espanol, "Espanol");
            this.Espanol.Id = "adxRibbonButton_f17ea4781e98485f9b33a61caa0f3bb4";
            this.Espanol.Image = 7;
            this.Espanol.ImageList = this.SmallIcons;
            this.Espanol.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Espanol.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Espanol.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Espanol_OnClick);
            resources.ApplyResources(this.Hrvatski, "Hrvatski");
            this.Hrvatski.Id = "adxRibbonButton_fc657dd93c6545309f149ca719b54d9a";
            this.Hrvatski.Image = 8;
            this.Hrvatski.ImageList = this.SmallIcons;
            this.Hrvatski.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Hrvatski.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Hrvatski.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Hrvatski_OnClick);
            resources.ApplyResources(this.Portugese, "Portugese");
            this.Portugese.Id = "adxRibbonButton_7d00991cc68240e4a85387dee542a040";
            this.Portugese.Image = 9;
            this.Portugese.ImageList = this.SmallIcons;
            this.Portugese.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Portugese.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Portugese.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Portugese_OnClick);
            resources.ApplyResources(this.Russian, "Russian");
            this.Russian.Id = "adxRibbonButton_7f254f228fef44acabcf72bd55dddd80";
            this.Russian.Image = 10;
            this.Russian.ImageList = this.SmallIcons;
            this.Russian.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Russian.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Russian.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Russian_OnClick);
            resources.ApplyResources(this.Polski, "Polski");
            this.Polski.Id = "adxRibbonButton_4bd14bfec441498c8dda515437cfa73d";
            this.Polski.Image = 12;
            this.Polski.ImageList = this.SmallIcons;
            this.Polski.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Polski.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Polski.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Polski_OnClick);
            resources.ApplyResources(this.Chinese, "Chinese");
            this.Chinese.Id = "adxRibbonButton_807a702232424dbcb8b99a9c3471a0bc";
            this.Chinese.Image = 17;
            this.Chinese.ImageList = this.SmallIcons;
            this.Chinese.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Chinese.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Chinese.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Chinese_OnClick);
            resources.ApplyResources(this.Italian, "Italian");
            this.Italian.Id = "adxRibbonButton_3361e39908e441fda59fbde032a5404c";
            this.Italian.Image = 31;
            this.Italian.ImageList = this.SmallIcons;
            this.Italian.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Italian.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Italian.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Italian_OnClick);
            resources.ApplyResources(this.French, "French");
            this.French.Id = "adxRibbonButton_deaa40a5c3b74cd48f48399c07390d79";
            this.French.Image = 32;
            this.French.ImageList = this.SmallIcons;
            this.French.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.French.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.French.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.French_OnClick);
            resources.ApplyResources(this.About, "About");
            this.About.Id = "adxRibbonButton_9056a4a6c40d4a66b8a9a416ffa47701";
            this.About.Image = 3;
            this.About.ImageList = this.SmallIcons;
            this.About.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.About.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.About.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.About_OnClick);
            resources.ApplyResources(this.LicenceGroup, "LicenceGroup");
            this.LicenceGroup.Controls.Add(this.RemainingDays);
            this.LicenceGroup.Controls.Add(this.Buy);
            this.LicenceGroup.Controls.Add(this.Activate);
            this.LicenceGroup.Id = "adxRibbonGroup_dfd6b7ac23d24938bcc6bdcdcee81119";
            this.LicenceGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.LicenceGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            resources.ApplyResources(this.RemainingDays, "RemainingDays");
            this.RemainingDays.Id = "adxRibbonButton_d2a78809ae5b40af8533b83dfd52eaab";
            this.RemainingDays.Image = 24;
            this.RemainingDays.ImageList = this.SmallIcons;
            this.RemainingDays.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.RemainingDays.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.RemainingDays.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RemainingDays_OnClick);
            resources.ApplyResources(this.Buy, "Buy");
            this.Buy.Id = "adxRibbonButton_f6a85d3a8da9452d8a878a8bbe964167";
            this.Buy.Image = 29;
            this.Buy.ImageList = this.SmallIcons;
            this.Buy.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Buy.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Buy.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Buy_OnClick);
            resources.ApplyResources(this.Activate, "Activate");
            this.Activate.Id = "adxRibbonButton_5356530665ca40fd8da77b1920a56554";
            this.Activate.Image = 30;
            this.Activate.ImageList = this.SmallIcons;
            this.Activate.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.Activate.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.Activate.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.Activate_OnClick);
            this.ExcelEvents.SheetSelectionChange += new AddinExpress.MSO.ADXExcelSheet_EventHandler(this.ExcelEvents_SheetSelectionChange);
            this.ExcelEvents.SheetActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_SheetActivate);
            this.ExcelEvents.SheetDeactivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_SheetDeactivate);
            this.ExcelEvents.WorkbookOpen += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookOpen);
            this.ExcelEvents.WorkbookActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookActivate);
            this.ExcelEvents.WorkbookDeactivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookDeactivate);
            this.ExcelEvents.WorkbookBeforeClose += new AddinExpress.MSO.ADXHostBeforeAction_EventHandler(this.ExcelEvents_WorkbookBeforeClose);
            this.ExcelEvents.AfterCalculate += new System.EventHandler(this.ExcelEvents_AfterCalculate);
            this.ExcelEvents.ProtectedViewWindowBeforeClose += new AddinExpress.MSO.ADXExcelProtectedViewWindowBeforeClose_EventHandler(this.ExcelEvents_ProtectedViewWindowBeforeClose);
            this.ExcelEvents.SheetBeforeDelete += new AddinExpress.MSO.ADXExcelSheetBeforeDelete_EventHandler(this.ExcelEvents_SheetBeforeDelete);
            this.ExcelEvents.CommandBarsUpdate += new System.EventHandler(this.ExcelEvents_CommandBarsUpdate);
            this.LanguageSelection.Id = "adxRibbonButton_41b034e0dfa44fcf94e062379b5daa9a";
            this.LanguageSelection.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.LanguageSelection.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.adxRibbonLabel1.Id = "adxRibbonLabel_0a7b6885d33c4cdb97d0502ce8e3af13";
            this.adxRibbonLabel1.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.adxRibbonItem1.Id = "adxRibbonItem_bcc16639bea145cd9b15089194c7fa3b";
            this.adxRibbonItem1.ImageList = this.BigIcons;
            this.adxRibbonItem1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.notificationPane.ControlProgID = "MimeRo.Forms.Notification";
            this.notificationPane.DockPosition = AddinExpress.MSO.ADXCTPDockPosition.ctpDockPositionTop;
            this.notificationPane.DockPositionRestrict = AddinExpress.MSO.ADXCTPDockPositionRestrict.ctpDockPositionRestrictNoChange;
            this.notificationPane.Height = 58;
            this.notificationPane.OutlookWindows = default(AddinExpress.MSO.ADXCTPOutlookWindow);
            this.notificationPane.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            resources.ApplyResources(this.notificationPane, "notificationPane");
            this.notificationPane.Visible = false;
            this.notificationPane.Width = 300;
            this.BackStageEventController.Id = "adxBackstageView_423cd0ccf8274c9582c201051b07f10d";
            this.BackStageEventController.Ribbons = AddinExpress.MSO.ADXRibbons.msrExcelWorkbook;
            this.BackStageEventController.OnShow += new AddinExpress.MSO.ADXBackstage_EventHandler(this.BackStage_OnShow);
            this.BackStageEventController.OnHide += new AddinExpress.MSO.ADXBackstage_EventHandler(this.BackStage_OnHide);
            this.staticExportPane.ControlProgID = "MimeRo.Forms.Export.StaticExportDocument";
            this.staticExportPane.DockPosition = AddinExpress.MSO.ADXCTPDockPosition.ctpDockPositionTop;
            this.staticExportPane.DockPositionRestrict = AddinExpress.MSO.ADXCTPDockPositionRestrict.ctpDockPositionRestrictNoChange;
            this.staticExportPane.Height = 58;
            this.staticExportPane.OutlookWindows = default(AddinExpress.MSO.ADXCTPOutlookWindow);
            this.staticExportPane.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            resources.ApplyResources(this.staticExportPane, "staticExportPane");
            this.staticExportPane.Visible = false;
            this.staticExportPane.Width = 300;
            resources.ApplyResources(this.adxKeyboardShortcutFullScreen, "adxKeyboardShortcutFullScreen");
            this.adxKeyboardShortcutFullScreen.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.adxKeyboardShortcutFullScreen.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.adxKeyboardShortcutFullScreen_Action);

            // 
            // AddinModule
            // 
            resources.ApplyResources(this,"$this");
            this.HandleShortcuts = true;
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaExcel;
            this.TaskPanes.Add(this.notificationPane);
            this.TaskPanes.Add(this.staticExportPane);
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinFinalize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinFinalize);
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);
        }


        #endregion

        /// <summary>
        /// The file logger is installed before the startup handler runs, so anything that handler
        /// logs already has a destination.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            LogHelper.SetLogger(new FileLogger());
            EventHandleWrapper.HandleEvent(EventHandlers.AfterStartupCompleteHandler.Handle, false, "After startup complete", true);
        }

        /// <summary>
        /// Turns off the main ribbon controls and then detaches the event subset. An exception in
        /// either step is logged, not rethrown, so the caller cannot tell a partial failure from
        /// success.
        /// </summary>
        public void DisableZebra()
        {
            try
            {
                EnableButtons(false);
                DisableEvents();

            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Removing a handler with a new delegate instance works because delegates compare equal by
        /// target and method. Removing one that is not attached does nothing. SheetSelectionChange,
        /// WorkbookBeforeClose, ProtectedViewWindowBeforeClose, the backstage events and the add-in
        /// lifecycle events stay attached.
        /// </summary>
        public void DisableEvents()
        {
            this.ExcelEvents.AfterCalculate -= new System.EventHandler(this.ExcelEvents_AfterCalculate);
            this.ExcelEvents.SheetActivate -= new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_SheetActivate);
            this.ExcelEvents.SheetDeactivate -= new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_SheetDeactivate);
            // The same flag test appears in EnableEvents. If the flags change between the two
            // calls, WorkbookActivate can end up subscribed twice or left attached.
            if (!this.IsNewerDocument && !this.IsStaticExportDocument)
            {
                this.ExcelEvents.WorkbookActivate -= new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookActivate);
            }
            this.ExcelEvents.WorkbookDeactivate -= new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookDeactivate);
            this.ExcelEvents.WorkbookOpen -= new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookOpen);
            this.ExcelEvents.CommandBarsUpdate -= new System.EventHandler(this.ExcelEvents_CommandBarsUpdate);
            this.ExcelEvents.SheetBeforeDelete -= new AddinExpress.MSO.ADXExcelSheetBeforeDelete_EventHandler(this.ExcelEvents_SheetBeforeDelete);
        }

        /// <summary>
        /// Mirror of DisableZebra: it re-enables the controls, then reattaches events, and logs any
        /// exception.
        /// </summary>
        public void EnableZebra()
        {
            try
            {
                EnableButtons(true);
                EnableEvents();
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Each call adds another subscription. Calling it twice without a DisableEvents in between
        /// makes every listed handler run twice per event.
        /// </summary>
        internal void EnableEvents()
        {
            this.ExcelEvents.AfterCalculate += new System.EventHandler(this.ExcelEvents_AfterCalculate);
            this.ExcelEvents.SheetActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_SheetActivate);
            this.ExcelEvents.SheetDeactivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_SheetDeactivate);

            if (!this.IsNewerDocument && !IsStaticExportDocument)
            {
                this.ExcelEvents.WorkbookActivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookActivate);
            }
            this.ExcelEvents.WorkbookDeactivate += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookDeactivate);
            this.ExcelEvents.WorkbookOpen += new AddinExpress.MSO.ADXHostActiveObject_EventHandler(this.ExcelEvents_WorkbookOpen);
            this.ExcelEvents.CommandBarsUpdate += new System.EventHandler(this.ExcelEvents_CommandBarsUpdate);
            this.ExcelEvents.SheetBeforeDelete += new AddinExpress.MSO.ADXExcelSheetBeforeDelete_EventHandler(this.ExcelEvents_SheetBeforeDelete);
        }

        /// <summary>
        /// Only these eight controls are toggled. About, the licence buttons and the export menu
        /// entries keep their own state, although the export split button is disabled as a whole.
        /// </summary>
        private void EnableButtons(Boolean enable)
        {
            this.StyleLabel.Enabled = enable;
            this.Export.Enabled = enable;
            this.Publish.Enabled = enable;
            this.Print.Enabled = enable;
            this.DefaultStyleCombo.Enabled = enable;
            this.LanguageMenu.Enabled = enable;
            this.Comment.Enabled = enable;
            this.FullScreen.Enabled = enable;
        }

        /// <summary>
        /// The culture is set first because ApplyResources without an explicit culture resolves
        /// strings for the thread's CurrentUICulture. The licence labels are refreshed by a
        /// separate call after the resource pass. userSettings must already be loaded.
        /// </summary>
        public void LocalizeRibbon()
        {
            this.SetCurrentThreadCulture();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            resources.ApplyResources(this.RalteTraRibbon, "VisualizeRibbon");
            resources.ApplyResources(this.ReportingGroup, "ReportingGroup");
            resources.ApplyResources(this.Comment, "Comment");
            resources.ApplyResources(this.ShareGroup, "ShareGroup");
            resources.ApplyResources(this.Export, "Export");
            resources.ApplyResources(this.ExportFormatSeparator, "ExportFormatSeparator");
            resources.ApplyResources(this.ExportOptions, "ExportToExcel2003");
            resources.ApplyResources(this.ExportToPowerPoint, "ExportToPowerPoint");
            resources.ApplyResources(this.ExportToPowerPointWithLinks, "ExportToPowerPointWithLinks");
            resources.ApplyResources(this.ExportToPdf, "ExportToPdf");
            resources.ApplyResources(this.ExportToExcel, "ExportToExcel");
            resources.ApplyResources(this.ExportOptionsSeparator, "ExportOptionsSeparator");
            resources.ApplyResources(this.NewPresentation, "NewPresentation");
            resources.ApplyResources(this.Publish, "Publish");
            resources.ApplyResources(this.Print, "Print");
            resources.ApplyResources(this.StyleGroup, "StyleGroup");
            resources.ApplyResources(this.DefaultStyleCombo, "DefaultStyleCombo");
            resources.ApplyResources(this.StyleLabel, "StyleLabel");
            resources.ApplyResources(this.InfoGroup, "InfoGroup");
            resources.ApplyResources(this.LanguageMenu, "LanguageMenu");
            resources.ApplyResources(this.About, "About");
            resources.ApplyResources(this.Activate, "Activate");
            resources.ApplyResources(this.SlideSize, "SlideSize");
            resources.ApplyResources(this.Standard, "Standard");
            resources.ApplyResources(this.Widescreen, "Widescreen");
            resources.ApplyResources(this.FullScreen, "FullScreen");
            resources.ApplyResources(this.Buy, "Buy");            
            EventHandlers.AfterStartupCompleteHandler.SetRibbonLicenceLabels();           
        }

        /// <summary>
        /// Maps the stored language code to a flag image index in SmallIcons. For example, "it-IT"
        /// gives 31. Any code not listed, including "en-US", falls to index 1.
        /// </summary>
        private void SetCurrentThreadCulture()
        {
            startupLanguage = userSettings.Language;
            switch (startupLanguage)
            {
                case "de-DE":
                    LanguageMenu.Image = 0;
                    break;
                case "sl-SI":
                    LanguageMenu.Image = 2;
                    break;
                case "es-ES":
                    LanguageMenu.Image = 7;
                    break;
                case "hr-HR":
                    LanguageMenu.Image = 8;
                    break;
                case "pt":
                    LanguageMenu.Image = 9;
                    break;
                case "ru":
                    LanguageMenu.Image = 10;
                    break;
                case "pl-PL":                    
                    LanguageMenu.Image = 12;
                    break;
                case "zh":
                    LanguageMenu.Image = 17;
                    break;
                case "it-IT":
                    LanguageMenu.Image = 31;
                    break;
                case "fr-FR":
                    LanguageMenu.Image = 32;
                    break;
                default:
                    LanguageMenu.Image = 1;
                    break;
            }
            // The menu image is set before this call, so a culture name that GetCultureInfo cannot
            // resolve throws here after the icon has already changed.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(userSettings.Language);
        }

        /// <summary>
        /// selectedIndex follows the gallery item order set in InitializeComponent. Indices 0 to 11
        /// are Comment1 to Comment12, 12 to 19 are PY, ACT, FC, TGT, Delta, Sum, Average and Dot,
        /// and 20 to 27 are Arrow1 to Arrow8.
        /// </summary>
        private void Comment_OnAction(object sender, AddinExpress.MSO.IRibbonControl Control, string selectedId, int selectedIndex)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Insert a comment.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            Reporting.Commenting.InsertAComment(selectedIndex);
        }

        /// <summary>
        /// Reads the index from the control rather than the selectedIndex argument. A Styles list
        /// shorter than the dropdown makes the lookup throw. Only the style's name is saved to the
        /// user settings.
        /// </summary>
        private void DefaultStyleCombo_OnAction(object sender, AddinExpress.MSO.IRibbonControl Control, string selectedId, int selectedIndex)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Change default style.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }
            // Goes through the property setter so the scenario aliases reload with the new style.
            this.DefaultStyle = this.Styles[this.DefaultStyleCombo.SelectedItemIndex];
            userSettings.LastStyle = this.defaultStyle.Name;
        }

        private void FullScreen_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Show full screen");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            ShowFullScreen();
        }

        /// <summary>
        /// Returns at once when Excel is already in full screen, so pressing the shortcut again
        /// does not open a second toolbar. That check runs before logging, so repeated presses
        /// leave no log entry.
        /// </summary>
        private void adxKeyboardShortcutFullScreen_Action(object sender)
        {
            if (CurrentInstance.ExcelApp.DisplayFullScreen)
            {
                return;
            }

            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Show full screen shortcut");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            ShowFullScreen();
        }

        /// <summary>
        /// Full screen is refused while a cell is being edited; the user gets a message instead.
        /// Otherwise a new toolbar is created on every call.
        /// </summary>
        private void ShowFullScreen()
        {
            if (WorksheetHelpers.IsExcelInEditModeCheckViaMenu())
            {
                (new Forms.MessageBox(Notifications.ExitEditModeBeforePresenting, null)).ShowDialog();
                return;
            }
            fullScreenToolbar = new FullScreenModeToolbar();
            fullScreenToolbar.SetFullScreenAndShow();
        }

        /// <summary>
        /// The Export split button's main click is also wired here, so clicking it exports to
        /// PowerPoint without links, as false passes. The slide size comes from the saved user
        /// setting.
        /// </summary>
        private void ExportToPowerPoint_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Export to PowerPoint.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            Exporter.Export(new PowerPointExporter(false, this.userSettings.SlideSize));
        }

        /// <summary>
        /// Same as ExportToPowerPoint_OnClick except that true is passed for the first exporter
        /// argument.
        /// </summary>
        private void ExporToPowerPointWithLinks_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Export to PowerPoint with links.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            Exporter.Export(new PowerPointExporter(true, this.userSettings.SlideSize));
        }

        private void ExportToPdf_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Export to PDF.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            Exporter.Export(new PDFExporter());
        }
        
        /// <summary>
        /// A workbook that already came from SharePoint gets a message instead of the publish
        /// dialog. The Publish button starts hidden in InitializeComponent.
        /// </summary>
        private void SharePointPublish_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Publish to SharePoint.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            if (SharePointImporter.IsSharePointDocument())
            {
                (new Forms.MessageBox(Notifications.OpeningPublishedDocument, null)).ShowDialog();
            }
            else
            {
                (new Forms.SharePoint.SharePointPublish()).ShowDialog();
            }
        }

        private void ExportToExcel_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Export to static Excel.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            StaticExcelExporter.Export();
        }

        /// <summary>
        /// Only the two stored references are nulled; no COM release or close happens here. The
        /// message box is shown afterwards.
        /// </summary>
        private void NewPresentation_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Start new presentation.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            this.powerPointPresentation = null;
            this.powerPointApp = null;
            (new Forms.MessageBox(Notifications.StartNewPresentation, null)).ShowDialog();
        }

        /// <summary>
        /// Standard and Widescreen behave as a pair. SlideSizeValueChanged saves the choice and
        /// then redraws both checkboxes, so one stays pressed and the other clears.
        /// </summary>
        private void Standard_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set presentation size to standard.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            this.SlideSizeValueChanged(Exporting.SlideSize.Standard);
        }

        private void Widescreen_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set presentation size to widescreen.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            this.SlideSizeValueChanged(Exporting.SlideSize.Widescreen);
        }

        private void SlideSizeValueChanged(Exporting.SlideSize slideSize)
        {
            userSettings.SlideSize = slideSize;
            SetSlideSizeValues();
        }

        /// <summary>
        /// Both boxes are cleared first so at most one ends up pressed. A stored value other than
        /// Standard or Widescreen presses Standard but leaves userSettings.SlideSize unchanged.
        /// </summary>
        public void SetSlideSizeValues()
        {
            this.Standard.Pressed = false;
            this.Widescreen.Pressed = false;
            switch (userSettings.SlideSize)
            {
                case Exporting.SlideSize.Standard:
                    this.Standard.Pressed = true;
                    break;
                case Exporting.SlideSize.Widescreen:
                    this.Widescreen.Pressed = true;
                    break;
                default:
                    this.Standard.Pressed = true;
                    break;
            }
        }

        /// <summary>
        /// Print dialog failures are logged, not shown to the user.
        /// </summary>
        private void Print_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Print.");

            if (WorkbookHelpers.NoWorkbookOpened())
            {
                return;
            }

            try
            {
                // Show takes thirty optional COM arguments. Each is passed as Type.Missing so
                // Excel uses its own defaults.
                this.ExcelApp.Dialogs[XlBuiltInDialog.xlDialogPrint].Show(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, "Problem with printing." + Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// Unlike the export handlers, this does not check for an open workbook, so About works
        /// with none open. The language buttons below behave the same way.
        /// </summary>
        private void About_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "About.");

            (new MimeRo.Forms.Help.About()).ShowDialog();

        }

        /// <summary>
        /// The language codes mix specific cultures such as "sl-SI" with neutral ones such as "pt",
        /// "ru" and "zh". Each must also appear in SetCurrentThreadCulture to get its own flag
        /// icon.
        /// </summary>
        private void Slovensko_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language sl-SI.");

            this.SetLanguage("sl-SI");
        }

        private void English_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language en-US.");

            this.SetLanguage("en-US");
        }

        private void Deutch_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language de-DE.");

            this.SetLanguage("de-DE");
        }

        private void Espanol_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language es-ES.");

            this.SetLanguage("es-ES");
        }

        private void Hrvatski_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language hr-HR.");

            this.SetLanguage("hr-HR");
        }

        private void Portugese_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language pt.");

            this.SetLanguage("pt");
        }

        private void Russian_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language ru.");

            this.SetLanguage("ru");
        }

        private void Polski_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language pl-PL.");

            this.SetLanguage("pl-PL");
        }

        private void Chinese_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language zh.");

            this.SetLanguage("zh");
        }

        private void Italian_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language it-IT.");

            this.SetLanguage("it-IT");
        }

        private void French_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Set language fr-FR.");

            this.SetLanguage("fr-FR");
        }

        /// <summary>
        /// LocalizeRibbon reads the culture from userSettings.Language, not from languageCode. The
        /// new language therefore shows only if the helper has stored it there before the resource
        /// pass.
        /// </summary>
        private void SetLanguage(String languageCode)
        {
            Helpers.Helpers.SetLanguage(languageCode);
            this.LocalizeRibbon();
        }

        private void Activate_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Activate.");

            StartActivation();
        }

        /// <summary>
        /// Static so it can be started without a module instance. The activation page is loaded
        /// into the switcher before the dialog opens modally.
        /// </summary>
        public static void StartActivation()
        {
            var wrapper = new WelcomeScreenSwitcher();
            wrapper.Navigate(new Activate(), true);
            wrapper.ShowDialog();
        }

        /// <summary>
        /// Hands an address to the shell, which opens it with the default handler for its scheme.
        /// </summary>
        private void Buy_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            LogHelper.Write(DebugLogger.LogOutput.RibbonAction, "Buy.");

            Process.Start(new ProcessStartInfo("http://viewer-shop.example/buy"));
        }

        /// <summary>
        /// The ribbon's own captions become the dialog title and body, so the message repeats the
        /// licence text currently shown in the licence group.
        /// </summary>
        private void RemainingDays_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            MessageBoxWithLink messageBox = new MessageBoxWithLink("RalteTra Viewer " + this.LicenceGroup.Caption, this.RemainingDays.Caption, "mailto:support@viewer-help.example", "support@viewer-help.example", null);
            messageBox.ShowDialog();
        }

        /// <summary>
        /// Passes false explicitly as the fourth argument, while most handlers here omit it and
        /// take the wrapper's default. AfterCalculate does the same.
        /// </summary>
        private void ExcelEvents_CommandBarsUpdate(object sender, EventArgs e)
        {
            var showMessage = false;
           
            EventHandleWrapper.HandleEvent(EventHandlers.CommandbarsOnUpdateHandler.Handle, true, "Commandbars on update", showMessage);
        }

        /// <summary>
        /// The label passed to the wrapper is built from the active workbook's name before the
        /// handler runs.
        /// </summary>
        private void ExcelEvents_WorkbookOpen(object sender, object hostObj)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.WorkbookOpenHandler.Handle, true, "Workbook open " + WorkbookHelpers.GetActiveWorkbookName());
        }

        private void ExcelEvents_WorkbookActivate(object sender, object hostObj)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.WorkbookActivateHandler.Handle, true, "Workbook activate " + WorkbookHelpers.GetActiveWorkbookName());
        }

        /// <summary>
        /// hostObj is cast with as, so a sheet that is not a Worksheet, such as a chart sheet,
        /// stores null. No try block surrounds the release here, unlike in SheetDeactivate.
        /// </summary>
        private void ExcelEvents_SheetActivate (object sender, object hostObj)
        {
            if (!BeforeClose)
            {
                Helpers.Helpers.ReleaseComObject(LastActivatedWorksheet);
                LastActivatedWorksheet = hostObj as Worksheet;
            }
            EventHandleWrapper.HandleEvent(EventHandlers.SheetActivateHandler.Handle, true, "Sheet activate: " + WorksheetHelpers.GetActiveWorksheetName()); 
        }

        /// <summary>
        /// The ?. guard keeps the log label from throwing when the deactivated sheet is not a
        /// Worksheet. Any exception, including one from the handler, is logged and swallowed.
        /// </summary>
        private void ExcelEvents_SheetDeactivate (object sender, object hostObj)
        {
            try
            {
                Helpers.Helpers.ReleaseComObject(LastDeactivatedWorksheet);
                LastDeactivatedWorksheet = hostObj as Worksheet;
                EventHandleWrapper.HandleEvent(EventHandlers.SheetDeactivateHandler.Handle, true, "Sheet deactivate: " + LastDeactivatedWorksheet?.Name);
            }
            catch (Exception ex)
            {
                LogHelper.Write(DebugLogger.LogOutput.Exceptions, Helpers.Helpers.FormatExceptionMessage(ex));
            }
        }

        /// <summary>
        /// The label names the active sheet, not the sheet argument passed in by Excel.
        /// </summary>
        private void ExcelEvents_SheetBeforeDelete (object sender, object sheet)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.SheetBeforeDeleteHandler.Handle, true, "Sheet before delete:" + WorksheetHelpers.GetActiveWorksheetName()); 
        }

        private void ExcelEvents_WorkbookDeactivate (object sender, object hostObj)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.WorkbookDeactivateHandler.Handle, true, "Workbook deactivate " + WorkbookHelpers.GetActiveWorkbookName()); 
        }

        /// <summary>
        /// Excel raises AfterCalculate each time a calculation finishes, so this handler runs often
        /// and is among those DisableEvents detaches.
        /// </summary>
        private void ExcelEvents_AfterCalculate(object sender, EventArgs e)
        {
            var showMessage = false;

            EventHandleWrapper.HandleEvent(EventHandlers.AfterCalculateHandler.Handle, true, "After calculate", showMessage); 
        }

        /// <summary>
        /// Stays attached after DisableEvents, so selection changes keep reaching their handler
        /// even while the other events are off.
        /// </summary>
        private void ExcelEvents_SheetSelectionChange(object sender, object sheet, object range)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.SheetSelectionChangeHandler.Handle, true, "Selection change"); 
        }

        private void ExcelEvents_WorkbookBeforeClose(object sender, ADXHostBeforeActionEventArgs e)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.WorkbookBeforeCloseHandler.Handle, true, "Workbook before close: " + WorkbookHelpers.GetActiveWorkbookName()); 
        }

        /// <summary>
        /// Passes false as the second argument, as the startup handler does. The other Excel and
        /// backstage events pass true.
        /// </summary>
        private void AddinModule_AddinFinalize(object sender, EventArgs e)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.AddinFinalizeHandler.Handle, false, "Addin finalize"); 
        }

        private void BackStage_OnShow(object sender, object context)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.BackStageOnShowHandler.Handle, true, "Backstage on show");
        }

        private void BackStage_OnHide(object sender, object context)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.BackstageOnHideHandler.Handle, true, "Backstage on hide");
        }

        private void ExcelEvents_ProtectedViewWindowBeforeClose(object sender, ADXExcelProtectedViewWindowBeforeCloseEventArgs e)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.ProtectedViewBeforeCloseHandler.Handle, true, "Protected view before close");

        }

        /// <summary>
        /// Runs when Excel begins shutting the add-in down, before the finalize handler.
        /// </summary>
        private void AddinModule_AddinBeginShutdown(object sender, EventArgs e)
        {
            EventHandleWrapper.HandleEvent(EventHandlers.AddinBeginShutdownHandler.Handle, true, "Begin shutdown"); 
        }

        /// <summary>
        /// Public pass-through so code that holds the module instance can insert a visualization.
        /// options defaults to ChartOptions.None.
        /// </summary>
        public void InsertChart(ChartTask task, ChartShape shape, ChartOrientation orientation, Boolean absolute, ChartOptions options = ChartOptions.None)
        {
            Controller.Controller.InsertVisualization(task, shape, orientation, absolute, options);
        }
    }
}
