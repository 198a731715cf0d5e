/*
 * COM view of PowerPoint's presentation collection, exposing Add to create a presentation.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    [System.Reflection.DefaultMember("Item")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("91493462-5A91-11CF-8700-00AA0060263B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Presentations : Collection
    {
        /// <summary>
        /// WithWindow defaults to msoTrue, so Add() opens the new presentation in a window; the
        /// runtime supplies the body and forwards the call through COM.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2003)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Presentation Add([System.Runtime.InteropServices.In()]Microsoft.Office.Core.MsoTriState WithWindow = Microsoft.Office.Core.MsoTriState.msoTrue);
    }
}
