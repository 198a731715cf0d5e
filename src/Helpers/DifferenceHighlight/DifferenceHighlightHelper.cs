/*
 * Base for strategies that choose which value position to highlight. The factory picks one. With
 * no usable categories it uses the plain index. Categories shaped differently from the values are
 * transposed first. An index above 1 asks for that occurrence of a repeated category, and
 * otherwise the first match is used.
 */
using System;

namespace MimeRo.Helpers.DifferenceHighlight
{
    using MimeRo.DataParsing.UDFDataHandling;

    public abstract  class DifferenceHighlightHelper
    {
        protected string category;
        protected DataHandler dh;
        protected Object[,] categories;

        public abstract int GetDifferenceHighlightValueIndex();

        public static DifferenceHighlightHelper GetDifferenceHighlightHelper(object[,] categories, object[,] values, string category, int index, DataHandler dh)
        {
            if (NoCategories(categories))
                return new IndexDifferenceHighlight(index);

            if (CategoriesHaveDifferentOrientation(categories, values))
                categories = dh.TransposeArray(categories);

            if (index > 1)
                return new RepeatingCategoryDifferenceHighlight(categories, category, index, dh);

            return new CategoryDifferenceHighlight(categories, category, dh);
        }

        private static bool NoCategories(object[,] categories)
        {
            // A single cell holding "1" counts as having no categories, so the plain index is
            // used.
            return !DataHandler.IsColumnPresent(categories) || OnlySingleFixedCategory(categories);
        }

        private static bool OnlySingleFixedCategory(object[,] categories)
        {
            try
            {
                if (categories[0, 0]?.ToString() == "1")
                {
                    return categories.GetLength(1) == 1 && categories.GetLength(0) == 1;
                }

                return false;
            }
            catch
            {
                // Any exception while inspecting the array, such as an empty array, is also
                // treated as having no categories.
                return true;
            }
        }

        private static bool CategoriesHaveDifferentOrientation(object[,] categories, object[,] values)
        {
            // Only the second dimensions are compared, so categories of 1x5 against values of 5x1
            // trigger a transpose.
            return !(categories.GetLength(1) == values.GetLength(1));
        }

        protected bool CurrentCategoryMatches(int index)
        {
            object category = dh.GetValueAt(categories, index);
            category = category?.ToString().Trim().ToUpper();
            // A null category cell matches a target that was empty after trimming.
            return (string) category == this.category || (category == null && this.category == string.Empty);
        }
    }
}
