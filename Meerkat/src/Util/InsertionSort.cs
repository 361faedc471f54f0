/*
 * A stable, in-place insertion sort over any IList, ordered by a caller-supplied comparison.
 */
using System;
using System.Collections.Generic;

namespace Meerkat.Util
{
    public static class InsertionSort
    {
        public static void Sort<T>(
            IList<T> list, Comparison<T> comparison)
        {
            // Both arguments are checked before the list is touched, so a bad call leaves it
            // unchanged.
            if (list == null)
                throw new System.ArgumentNullException("list");
            if (comparison == null)
                throw new System.ArgumentNullException("comparison");

            int count = list.Count;
            for (int j = 1; j < count; j++)
            {
                T key = list[j];

                int i = j - 1;
                // Only strictly greater elements shift right, so equal items keep their order. For
                // example, [3,1,2] becomes [1,3,2] and then [1,2,3].
                for (; i >= 0 && comparison(list[i], key) > 0; i--)
                {
                    list[i + 1] = list[i];
                }
                list[i + 1] = key;
            }
        }
    }
}
