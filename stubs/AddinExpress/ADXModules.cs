// Stand-in for the Add-in Express framework (namespace AddinExpress.MSO): the module base classes and
// the runtime's part in loading them (creation, connecting to the host, registering XLL functions).
// Written from the project's callers only; nothing is registered with Windows or Office here.
namespace AddinExpress.MSO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXError_EventHandler(ADXErrorEventArgs e);

    public enum ADXOfficeHostApp
    {
        ohaExcel
    }

    /// <summary>
    /// Carries an exception thrown by a registered function.
    /// </summary>
    public class ADXErrorEventArgs : EventArgs
    {
        public ADXErrorEventArgs(Exception error)
        {
            this.ADXError = error;
        }

        public Exception ADXError { get; private set; }
    }

    /// <summary>
    /// What both module kinds share: the component container and the host they are connected to.
    /// </summary>
    public abstract class ADXModuleBase : Component
    {
        /// <summary>
        /// The host application object, set when the host connects the module.
        /// </summary>
        public object HostApplication { get; private set; }

        public string AddinName { get; set; }

        /// <summary>
        /// The derived module's designer container; the runtime finds the module's components in it.
        /// </summary>
        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>
        /// The host connects the module: the Excel event components start to follow the host
        /// application's events, then the module's start-up event is raised.
        /// </summary>
        public void Connect(object hostApplication)
        {
            this.HostApplication = hostApplication;
            foreach (ADXExcelAppEvents events in this.Components<ADXExcelAppEvents>())
            {
                events.Attach(hostApplication);
            }
            this.OnConnected();
        }

        /// <summary>
        /// The host unloads the module: shut-down events are raised, then the Excel event
        /// components stop following the host.
        /// </summary>
        public void Disconnect()
        {
            this.OnDisconnecting();
            foreach (ADXExcelAppEvents events in this.Components<ADXExcelAppEvents>())
            {
                events.Detach();
            }
            this.HostApplication = null;
        }

        protected abstract void OnConnected();

        protected abstract void OnDisconnecting();

        internal IEnumerable<T> Components<T>()
        {
            IContainer container = this.GetContainer();
            return container == null ? Enumerable.Empty<T>() : container.Components.OfType<T>();
        }
    }

    /// <summary>
    /// Base of a COM add-in module: ribbon, task panes, keyboard shortcuts and Excel events.
    /// </summary>
    public class ADXAddinModule : ADXModuleBase
    {
        private static ADXAddinModule currentInstance;

        /// <summary>
        /// Set when the runtime creates the module, before the derived constructor runs.
        /// </summary>
        public ADXAddinModule()
        {
            currentInstance = this;
        }

        public static ADXAddinModule CurrentInstance
        {
            get { return currentInstance; }
        }

        public ADXOfficeHostApp SupportedApps { get; set; }

        public bool HandleShortcuts { get; set; }

        public List<ADXTaskPane> TaskPanes { get; } = new List<ADXTaskPane>();

        public event ADXEvents_EventHandler AddinStartupComplete;

        public event ADXEvents_EventHandler AddinBeginShutdown;

        public event ADXEvents_EventHandler AddinFinalize;

        /// <summary>
        /// Nothing to register with here.
        /// </summary>
        public static void ADXRegister(Type t)
        {
        }

        public static void ADXUnregister(Type t)
        {
        }

        /// <summary>
        /// The host's click on a ribbon control, named by its field in the module or by its Id
        /// (an item's name or Id selects it in its gallery or drop-down). Raises the control's
        /// OnClick/OnAction; returns false when the control is disabled or hidden.
        /// </summary>
        public bool ClickRibbonControl(string name)
        {
            FieldInfo field = this.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            object target = field == null ? null : field.GetValue(this);
            foreach (ADXRibbonControl control in this.Components<ADXRibbonControl>())
            {
                if (control.Click(target, name))
                {
                    return control.Enabled && control.Visible;
                }
            }
            throw new ArgumentException("No ribbon control named " + name + ".", nameof(name));
        }

        protected override void OnConnected()
        {
            this.AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDisconnecting()
        {
            this.AddinBeginShutdown?.Invoke(this, EventArgs.Empty);
            this.AddinFinalize?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The host's key press, given as a shortcut's text: raises the Action of the keyboard
        /// shortcut with that text while the module handles shortcuts. Returns false when none does.
        /// </summary>
        public bool SendShortcut(string text)
        {
            ADXKeyboardShortcut shortcut = this.Components<ADXKeyboardShortcut>().FirstOrDefault(s => string.Equals(s.ShortcutText, text, StringComparison.OrdinalIgnoreCase));
            if (shortcut == null || !this.HandleShortcuts)
            {
                return false;
            }
            shortcut.Press();
            return true;
        }
    }

    /// <summary>
    /// Base of an XLL module: every public static method of the module's nested XLLContainer class
    /// is a worksheet function, registered under its name with the descriptor whose FunctionName
    /// matches.
    /// </summary>
    public class ADXXLLModule : ADXModuleBase
    {
        private static ADXXLLModule currentInstance;

        private Dictionary<string, KeyValuePair<MethodInfo, ADXExcelFunctionDescriptor>> functions;

        /// <summary>
        /// Set when the runtime creates the module, before the derived constructor runs.
        /// </summary>
        public ADXXLLModule()
        {
            currentInstance = this;
        }

        public static ADXXLLModule CurrentInstance
        {
            get { return currentInstance; }
        }

        public event EventHandler OnInitialize;

        public event ADXError_EventHandler OnError;

        /// <summary>
        /// Nothing to register with here.
        /// </summary>
        public static void RegisterXLLInternal(Type t)
        {
        }

        public static void UnregisterXLLInternal(Type t)
        {
        }

        /// <summary>
        /// The host calls a registered function by name. An exception the function throws is
        /// reported through OnError and thrown on to the host.
        /// </summary>
        public object CallFunction(string name, params object[] arguments)
        {
            MethodInfo method = this.Lookup(name).Key;
            try
            {
                return method.Invoke(null, arguments);
            }
            catch (TargetInvocationException ex)
            {
                this.OnError?.Invoke(new ADXErrorEventArgs(ex.InnerException));
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// The host loads the XLL: its functions are registered, then the module is told it is initialized.
        /// </summary>
        protected override void OnConnected()
        {
            this.Register();
            this.OnInitialize?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDisconnecting()
        {
        }

        private KeyValuePair<MethodInfo, ADXExcelFunctionDescriptor> Lookup(string name)
        {
            KeyValuePair<MethodInfo, ADXExcelFunctionDescriptor> function;
            if (!this.functions.TryGetValue(name, out function))
            {
                throw new KeyNotFoundException("No function registered as " + name + ".");
            }
            return function;
        }

        /// <summary>
        /// Runs when the host connects, once the derived constructor has built the descriptors; a
        /// descriptor without a method stays unregistered.
        /// </summary>
        private void Register()
        {
            this.functions = new Dictionary<string, KeyValuePair<MethodInfo, ADXExcelFunctionDescriptor>>(StringComparer.OrdinalIgnoreCase);
            Type container = this.GetType().GetNestedType("XLLContainer", BindingFlags.Public | BindingFlags.NonPublic);
            if (container == null)
            {
                return;
            }
            List<ADXExcelFunctionDescriptor> descriptors = this.Components<ADXExcelFunctionDescriptor>().ToList();
            foreach (MethodInfo method in container.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
                ADXExcelFunctionDescriptor descriptor = descriptors.FirstOrDefault(d => string.Equals(d.FunctionName, method.Name, StringComparison.OrdinalIgnoreCase));
                this.functions[method.Name] = new KeyValuePair<MethodInfo, ADXExcelFunctionDescriptor>(method, descriptor);
            }
        }
    }
}
