// Stand-in for the Add-in Express framework (namespace AddinExpress.MSO): the module base classes and
// the runtime's part in loading them (creation, connecting to the host, registering XLL functions).
// Written from the project's callers only; nothing is registered with Windows or Office here.
namespace AddinExpress.MSO
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using Excel = Microsoft.Office.Interop.Excel;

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
        /// OnClick/OnAction; returns false, raising nothing, when the control or one that holds it is
        /// disabled or hidden.
        /// </summary>
        public bool ClickRibbonControl(string name)
        {
            FieldInfo field = this.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase);
            object target = field == null ? null : field.GetValue(this);
            foreach (ADXRibbonControl control in this.Components<ADXRibbonControl>())
            {
                if (control.Click(target, name))
                {
                    return control.CanClick;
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
    /// matches. Excel lists the loaded module among its add-ins under AddinName.
    /// </summary>
    public class ADXXLLModule : ADXModuleBase
    {
        /// <summary>Excel's error codes of the errors a worksheet function sees or returns.</summary>
        private static readonly Dictionary<ADXExcelError, int> errorCodes = new Dictionary<ADXExcelError, int>
        {
            { ADXExcelError.xlErrorNull, Excel.Formula.ErrorNull }, { ADXExcelError.xlErrorRef, Excel.Formula.ErrorRef },
            { ADXExcelError.xlErrorName, Excel.Formula.ErrorName }, { ADXExcelError.xlErrorNA, Excel.Formula.ErrorNA },
        };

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
        /// The host calls a registered function by name with Excel's values: ranges, 1-based
        /// arrays, numbers, text, TRUE/FALSE, error codes, and Type.Missing for an argument left
        /// out. Each is converted to its parameter's type and the result back to Excel's values
        /// (see ToParameter and ToExcel). An exception the function throws is reported through
        /// OnError and thrown on to the host.
        /// </summary>
        public object CallFunction(string name, params object[] arguments)
        {
            MethodInfo method = this.Lookup(name).Key;
            object[] values = method.GetParameters()
                .Select((parameter, i) => ToParameter(i < arguments.Length ? arguments[i] : Type.Missing, parameter.ParameterType)).ToArray();
            try
            {
                return ToExcel(method.Invoke(null, values));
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
            (this.HostApplication as Excel._Application)?.AddIns.Load(this);
            this.OnInitialize?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDisconnecting()
        {
        }

        internal bool Registers(string name)
        {
            return this.functions != null && this.functions.ContainsKey(name);
        }

        /// <summary>
        /// An Excel value as the parameter takes it: an array parameter gets a 0-based array of
        /// the values (a single value as a 1x1 array, a missing argument as a 1x1 array holding
        /// Type.Missing), any other a single value converted to its type; #N/A, #NULL!, #NAME? and #REF! come
        /// as ADXExcelError.
        /// </summary>
        private static object ToParameter(object value, Type type)
        {
            if (value is Excel.Range range)
            {
                value = range.Value2;
            }
            if (type == typeof(object[,]) || type == typeof(object[]))
            {
                Array source = value as Array ?? new object[,] { { value } };
                return type == typeof(object[]) ? source.Cast<object>().Select(FromExcel).ToArray() : (object)Table(source, FromExcel, 0);
            }
            value = FromExcel(value is Array many ? many.Cast<object>().FirstOrDefault() : value);
            if (type == typeof(object))
            {
                return value;
            }
            if (value == null || value == Type.Missing)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static object FromExcel(object value)
        {
            if (value is int code && errorCodes.ContainsValue(code))
            {
                return errorCodes.First(error => error.Value == code).Key;
            }
            return value;
        }

        /// <summary>
        /// A function's result as Excel takes it: an array as a 1-based 2-D array, ADXExcelError as
        /// its error code, whole numbers as double.
        /// </summary>
        private static object ToExcel(object value)
        {
            if (value is Array array)
            {
                return Table(array, ToExcel, 1);
            }
            if (value is ADXExcelError error)
            {
                return errorCodes[error];
            }
            return value is int || value is long || value is short || value is float || value is decimal ? Convert.ToDouble(value) : value;
        }

        /// <summary>
        /// The values of an array (a one-dimensional one as a row), converted, in a 2-D array
        /// whose indexes start at lowerBound.
        /// </summary>
        private static object[,] Table(Array source, Func<object, object> convert, int lowerBound)
        {
            object[] items = source.Cast<object>().Select(convert).ToArray();
            int columns = source.Rank == 2 ? source.GetLength(1) : items.Length;
            var table = (object[,])Array.CreateInstance(typeof(object), new[] { columns == 0 ? 0 : items.Length / columns, columns }, new[] { lowerBound, lowerBound });
            for (int i = 0; i < items.Length; i++)
            {
                table[i / columns + lowerBound, i % columns + lowerBound] = items[i];
            }
            return table;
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
