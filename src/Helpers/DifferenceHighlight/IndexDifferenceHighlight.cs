/*
 * Turns a one-based index into a zero-based value position, so an index of 3 gives 2.
 */
using MimeRo.DataParsing.UDFDataHandling;

namespace MimeRo.Helpers.DifferenceHighlight
{
    class IndexDifferenceHighlight : DifferenceHighlightHelper
    {
        private int index;

        public IndexDifferenceHighlight(int index)
        {
            this.index = index;
        }

        public override int GetDifferenceHighlightValueIndex()
        {
            return index - 1;
        }
    }
}
