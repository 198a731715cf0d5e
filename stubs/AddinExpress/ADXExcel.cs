// Stand-in for the Add-in Express Excel components (namespace AddinExpress.MSO): Excel application
// events, task panes, keyboard shortcuts, XLL function categories and descriptors, and the Excel
// error values a worksheet function returns. Written from the project's callers only.
namespace AddinExpress.MSO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);
    public delegate void ADXHostBeforeAction_EventHandler(object sender, ADXHostBeforeActionEventArgs e);
    public delegate void ADXExcelSheet_EventHandler(object sender, object sheet, object range);
    public delegate void ADXExcelSheetBeforeDelete_EventHandler(object sender, object sheet);
    public delegate void ADXExcelProtectedViewWindowBeforeClose_EventHandler(object sender, ADXExcelProtectedViewWindowBeforeCloseEventArgs e);
    public delegate void ADXAction_EventHandler(object sender);

    /// <summary>
    /// Error values a worksheet function returns. Callers compare ToString() with "xlErrorNA", so
    /// each member has a value of its own.
    /// </summary>
    public enum ADXExcelError
    {
        xlErrorNull,
        xlErrorNA,
        xlErrNA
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

        public event ADXAction_EventHandler Action;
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
    /// Hands the host application's events on to the module while Enabled is true.
    /// </summary>
    public class ADXExcelAppEvents : Component
    {
        public ADXExcelAppEvents(IContainer container)
        {
            container.Add(this);
        }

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

        internal void Attach(object hostApplication)
        {
        }

        internal void Detach()
        {
        }
    }
}
