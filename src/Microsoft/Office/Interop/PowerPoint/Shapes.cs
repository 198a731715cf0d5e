/*
 * COM view of PowerPoint's shape collection, exposing PasteSpecial, which pastes clipboard content
 * in a chosen format and returns the pasted shapes as a ShapeRange.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Collections;
    using System.Runtime.InteropServices;
    using Core = Microsoft.Office.Core;

    [System.Reflection.DefaultMember("Item")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("91493475-5A91-11CF-8700-00AA0060263B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Shapes : IEnumerable
    {
        /// <summary>
        /// Every argument is optional: with none given it pastes in the default format, not as an
        /// icon, unlinked, with empty icon file name and label and icon index 0; the strings cross
        /// COM as BSTRs.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2014)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        ShapeRange PasteSpecial([System.Runtime.InteropServices.In()]PpPasteDataType DataType = PpPasteDataType.ppPasteDefault, [System.Runtime.InteropServices.In()]Core.MsoTriState DisplayAsIcon = Core.MsoTriState.msoFalse, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]string IconFileName = "", [System.Runtime.InteropServices.In()]int IconIndex = 0, [System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]string IconLabel = "", [System.Runtime.InteropServices.In()]Core.MsoTriState Link = Core.MsoTriState.msoFalse);
    }
}
