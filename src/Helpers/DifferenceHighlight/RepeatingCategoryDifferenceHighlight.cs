/*
 * Returns the position of the index-th entry whose category matches. For example, with index 2 and
 * matches at positions 1 and 4, the counter reaches 2 at position 4, and 4 is returned.
 */
using System;
using MimeRo.DataParsing.UDFDataHandling;

namespace MimeRo.Helpers.DifferenceHighlight
{
    class RepeatingCategoryDifferenceHighlight : DifferenceHighlightHelper
    {
        readonly int index;

        public RepeatingCategoryDifferenceHighlight(object[,] categories, string category, int index, DataHandler dh)
        {
            this.categories = categories;
            this.category = category.Trim().ToUpper();
            this.index = index;
            this.dh = dh;
        }

        public override int GetDifferenceHighlightValueIndex()
        {
            int counter = 1;
            for (int i = 0; i < dh.Count; i++)
            {
                if (CurrentCategoryMatches(i))
                {
                    if (counter == index)
                    {
                        return i;
                    }

                    counter++;
                }
            }

            // When there are fewer matches than index, the result falls back to 0.
            return 0;
        }
    }
}
