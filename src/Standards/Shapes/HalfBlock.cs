using Microsoft.Office.Core;

using Microsoft.Office.Interop.Excel;

using MimeRo.Helpers;

namespace MimeRo.Standards.Shapes
{
    /// <summary>
    /// Deviation shape for the HalfBlock case in ShapeFactory.
    /// </summary>
    internal class HalfBlock
    {
    }
}
