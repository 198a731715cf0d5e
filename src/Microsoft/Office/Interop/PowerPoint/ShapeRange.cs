/*
 * COM view of a PowerPoint shape range, such as the one PasteSpecial returns, giving indexed and
 * foreach access to its shapes.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Collections;
    using System.Runtime.InteropServices;

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("9149347A-5A91-11CF-8700-00AA0060263B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface ShapeRange : IEnumerable
    {
        /// <summary>
        /// Dispatch id 0 makes this the default member; the index is marshaled as a VARIANT, so it
        /// can carry a number or a string.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0)]
        Shape this[[System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]object Index]
        {
            [System.Runtime.InteropServices.DispId(0)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
}
