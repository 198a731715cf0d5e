/*
 * Local declaration of PowerPoint's paste data formats, used as the first argument of
 * Shapes.PasteSpecial; each number crosses COM as a plain integer, so it must match the value
 * PowerPoint expects.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    [System.Runtime.InteropServices.Guid("83329628-509C-4CF8-A6B4-AFCA95A071BB")]
    [System.Runtime.InteropServices.TypeIdentifier("91493440-5a91-11cf-8700-00aa0060263b", "Microsoft.Office.Interop.PowerPoint.PpPasteDataType")]
    public enum PpPasteDataType
    {
        ppPasteDefault = 0,
        ppPasteBitmap = 1,
        ppPasteEnhancedMetafile = 2,
        ppPasteMetafilePicture = 3,
        ppPasteGIF = 4,
        ppPasteJPG = 5,
        ppPastePNG = 6,
        ppPasteText = 7,
        ppPasteHTML = 8,
        ppPasteRTF = 9,
        ppPasteOLEObject = 10,
        ppPasteShape = 11,
    }
}
