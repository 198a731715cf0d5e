/*
 * COM view of a presentation's slide collection, giving its slide count and a way to insert a
 * slide.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    [System.Reflection.DefaultMember("Item")]
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("91493469-5A91-11CF-8700-00AA0060263B")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    public interface Slides : Collection
    {
        [System.Runtime.InteropServices.DispId(11)]
        int Count
        {
            [System.Runtime.InteropServices.DispId(11)]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
        }

        /// <summary>
        /// Index is the position the new slide takes; positions start at 1, so with 3 slides
        /// Add(Count + 1, layout) inserts at position 4, which appends it after the last slide.
        /// </summary>
        [System.Runtime.InteropServices.DispId(2004)]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType = System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Slide Add([System.Runtime.InteropServices.In()]int Index, [System.Runtime.InteropServices.In()]PpSlideLayout Layout);
    }
}
