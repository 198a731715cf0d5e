/*
 * COM view of the PowerPoint application, exposing its collection of open presentations, its name,
 * and Activate.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    /// <summary>
    /// DefaultMember names Name as the default property, the same member that carries dispatch id
    /// 0, the COM default-member id.
    /// </summary>
    [System.Reflection.DefaultMember("Name")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("91493442-5A91-11CF-8700-00AA0060263B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface _Application
    {
        /// <summary>
        /// Entry point for creating presentations through Presentations.Add.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2001)]
        Presentations Presentations
        {
            [System.Runtime.InteropServices.DispId(2001)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        [System.Runtime.InteropServices.DispId(0)]
        string Name
        {
            [System.Runtime.InteropServices.DispId(0)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Takes no arguments and returns nothing; the runtime forwards the call to PowerPoint
        /// through COM.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2033)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void Activate();
    }
}
