/*
 * Finds the position of the first entry whose category matches the target, with both sides trimmed
 * and upper-cased.
 */
using MimeRo.DataParsing.UDFDataHandling;

namespace MimeRo.Helpers.DifferenceHighlight
{
    class CategoryDifferenceHighlight : DifferenceHighlightHelper
    {
        public CategoryDifferenceHighlight(object[,] categories, string category, DataHandler dh)
        {
            this.categories = categories;
            this.category = category.Trim().ToUpper();
            this.dh = dh;
        }

        public override int GetDifferenceHighlightValueIndex()
        {
            for (int i = 0; i < dh.Count; i++)
            {
                if (CurrentCategoryMatches(i))
                {
                    return i;
                }
            }

            // When no entry matches, position 0 is returned, the same result as a match at the
            // first entry.
            return 0;
        }
    }
}
