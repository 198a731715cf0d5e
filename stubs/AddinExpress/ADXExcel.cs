// Stand-in for the Add-in Express Excel components (namespace AddinExpress.MSO): Excel application
// events, task panes, keyboard shortcuts, XLL function categories and descriptors, and the Excel
// error values a worksheet function returns. Written from the project's callers only.
namespace AddinExpress.MSO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Imitates the Add-in Express Excel components, each of which adds itself to the container
    /// passed to its constructor. A keyboard shortcut raises Action when its internal Press is
    /// called. ADXExcelAppEvents hooks the Excel application's workbook, sheet, recalculation and
    /// command-bar events in Attach, which does nothing unless given an Excel application. Each of
    /// those events is passed on to the matching event of the component only while Enabled is true,
    /// until Detach unhooks them and forgets the host.
    /// </summary>
    public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);
    public delegate void ADXHostBeforeAction_EventHandler(object sender, ADXHostBeforeActionEventArgs e);
    public delegate void ADXExcelSheet_EventHandler(object sender, object sheet, object range);
    public delegate void ADXExcelSheetBeforeDelete_EventHandler(object sender, object sheet);
    public delegate void ADXExcelProtectedViewWindowBeforeClose_EventHandler(object sender, ADXExcelProtectedViewWindowBeforeCloseEventArgs e);
    public delegate void ADXAction_EventHandler(object sender);

    /// <summary>
    /// Error values a worksheet function returns. Callers compare ToString() with "xlErrorNA",
    /// "xlErrorName" and "xlErrorRef", so each member has a value of its own.
    /// </summary>
    public enum ADXExcelError
    {
        xlErrorNull,
        xlErrorRef,
        xlErrorName,
        xlErrorNA
    }

    public enum ADXCTPDockPosition
    {
        ctpDockPositionTop
    }

    public enum ADXCTPDockPositionRestrict
    {
        ctpDockPositionRestrictNoChange
    }

    public enum ADXCTPOutlookWindow
    {
    }

    public class ADXHostBeforeActionEventArgs : EventArgs
    {
    }

    public class ADXExcelProtectedViewWindowBeforeCloseEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A custom task pane showing the control registered under ControlProgID.
    /// </summary>
    public class ADXTaskPane : Component
    {
        public ADXTaskPane(IContainer container)
        {
            container.Add(this);
        }

        public string ControlProgID { get; set; }

        public ADXCTPDockPosition DockPosition { get; set; }

        public ADXCTPDockPositionRestrict DockPositionRestrict { get; set; }

        public ADXCTPOutlookWindow OutlookWindows { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public bool Visible { get; set; }
    }

    public class ADXKeyboardShortcut : Component
    {
        public ADXKeyboardShortcut(IContainer container)
        {
            container.Add(this);
        }

        public ADXOfficeHostApp SupportedApps { get; set; }

        /// <summary>
        /// The key combination, as "Ctrl+Shift+S"; set from the module's resources.
        /// </summary>
        public string ShortcutText { get; set; }

        public event ADXAction_EventHandler Action;

        internal void Press()
        {
            this.Action?.Invoke(this);
        }
    }

    /// <summary>
    /// A heading in Excel's function wizard and the functions listed under it.
    /// </summary>
    public class ADXExcelFunctionCategory : Component
    {
        public ADXExcelFunctionCategory(IContainer container)
        {
            container.Add(this);
        }

        public string CategoryName { get; set; }

        public List<ADXExcelFunctionDescriptor> FunctionDescriptors { get; } = new List<ADXExcelFunctionDescriptor>();
    }

    /// <summary>
    /// Describes the XLLContainer method named FunctionName.
    /// </summary>
    public class ADXExcelFunctionDescriptor : Component
    {
        public ADXExcelFunctionDescriptor(IContainer container)
        {
            container.Add(this);
        }

        public string FunctionName { get; set; }

        public bool IsHidden { get; set; }

        public bool IsMacro { get; set; }
    }

    /// <summary>
    /// Hands the host application's events on to the module while Enabled is true. The Excel
    /// stand-in raises no protected-view events and deletes no sheets, so
    /// ProtectedViewWindowBeforeClose and SheetBeforeDelete never fire here.
    /// </summary>
    public class ADXExcelAppEvents : Component
    {
        public ADXExcelAppEvents(IContainer container)
        {
            container.Add(this);
        }

        private Excel._Application host;

        public bool Enabled { get; set; } = true;

        public event ADXHostActiveObject_EventHandler WorkbookOpen;

        public event ADXHostActiveObject_EventHandler WorkbookActivate;

        public event ADXHostActiveObject_EventHandler WorkbookDeactivate;

        public event ADXHostBeforeAction_EventHandler WorkbookBeforeClose;

        public event ADXHostActiveObject_EventHandler SheetActivate;

        public event ADXHostActiveObject_EventHandler SheetDeactivate;

        public event ADXExcelSheet_EventHandler SheetSelectionChange;

        public event ADXExcelSheetBeforeDelete_EventHandler SheetBeforeDelete;

        public event ADXExcelProtectedViewWindowBeforeClose_EventHandler ProtectedViewWindowBeforeClose;

        public event EventHandler AfterCalculate;

        public event EventHandler CommandBarsUpdate;

        /// <summary>
        /// Starts following the Excel application's events (and its command bars' updates).
        /// </summary>
        internal void Attach(object hostApplication)
        {
            this.host = hostApplication as Excel._Application;
            if (this.host == null)
            {
                return;
            }
            this.host.WorkbookOpen += this.HostWorkbookOpen;
            this.host.WorkbookActivate += this.HostWorkbookActivate;
            this.host.WorkbookDeactivate += this.HostWorkbookDeactivate;
            this.host.WorkbookBeforeClose += this.HostWorkbookBeforeClose;
            this.host.SheetActivate += this.HostSheetActivate;
            this.host.SheetDeactivate += this.HostSheetDeactivate;
            this.host.SheetSelectionChange += this.HostSheetSelectionChange;
            this.host.SheetBeforeDelete += this.HostSheetBeforeDelete;
            this.host.AfterCalculate += this.HostAfterCalculate;
            this.host.CommandBars.OnUpdate += this.HostCommandBarsUpdate;
        }

        internal void Detach()
        {
            if (this.host == null)
            {
                return;
            }
            this.host.WorkbookOpen -= this.HostWorkbookOpen;
            this.host.WorkbookActivate -= this.HostWorkbookActivate;
            this.host.WorkbookDeactivate -= this.HostWorkbookDeactivate;
            this.host.WorkbookBeforeClose -= this.HostWorkbookBeforeClose;
            this.host.SheetActivate -= this.HostSheetActivate;
            this.host.SheetDeactivate -= this.HostSheetDeactivate;
            this.host.SheetSelectionChange -= this.HostSheetSelectionChange;
            this.host.SheetBeforeDelete -= this.HostSheetBeforeDelete;
            this.host.AfterCalculate -= this.HostAfterCalculate;
            this.host.CommandBars.OnUpdate -= this.HostCommandBarsUpdate;
            this.host = null;
        }

        private void HostWorkbookOpen(Excel.Workbook wb)
        {
            if (this.Enabled) this.WorkbookOpen?.Invoke(this, wb);
        }

        private void HostWorkbookActivate(Excel.Workbook wb)
        {
            if (this.Enabled) this.WorkbookActivate?.Invoke(this, wb);
        }

        private void HostWorkbookDeactivate(Excel.Workbook wb)
        {
            if (this.Enabled) this.WorkbookDeactivate?.Invoke(this, wb);
        }

        private void HostWorkbookBeforeClose(Excel.Workbook wb, ref bool cancel)
        {
            // The workbook and the cancel flag are dropped here, so handlers get empty arguments
            // and cannot stop the close. Add-in Express instead passes the workbook and honours a
            // Cancel set on the arguments.
            if (this.Enabled) this.WorkbookBeforeClose?.Invoke(this, new ADXHostBeforeActionEventArgs());
        }

        private void HostSheetActivate(object sheet)
        {
            if (this.Enabled) this.SheetActivate?.Invoke(this, sheet);
        }

        private void HostSheetDeactivate(object sheet)
        {
            if (this.Enabled) this.SheetDeactivate?.Invoke(this, sheet);
        }

        private void HostSheetSelectionChange(object sheet, Excel.Range range)
        {
            if (this.Enabled) this.SheetSelectionChange?.Invoke(this, sheet, range);
        }

        private void HostSheetBeforeDelete(object sheet)
        {
            if (this.Enabled) this.SheetBeforeDelete?.Invoke(this, sheet);
        }

        private void HostAfterCalculate()
        {
            if (this.Enabled) this.AfterCalculate?.Invoke(this, EventArgs.Empty);
        }

        private void HostCommandBarsUpdate()
        {
            if (this.Enabled) this.CommandBarsUpdate?.Invoke(this, EventArgs.Empty);
        }
    }
}
