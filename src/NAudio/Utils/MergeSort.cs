/*
 * Sorts a list in place with a stable top-down merge sort that uses no extra buffer. Both public
 * overloads start the recursion over the whole list, one with the default comparer and one with a
 * supplied comparer.
 */
using System;
using System.Collections.Generic;

namespace NAudio.Utils
{
    class MergeSort
    {
        private static void Sort<T>(IList<T> list, int lowIndex, int highIndex, IComparer<T> comparer)
        {
            if (lowIndex >= highIndex)
                return;

            int midIndex = (lowIndex + highIndex) / 2;
            Sort(list, lowIndex, midIndex, comparer);
            Sort(list, midIndex + 1, highIndex, comparer);

            int offsetLeft = midIndex;
            int offsetRight = midIndex + 1;
            // Merges the halves by rotation: when the right head is smaller, it is lifted out, the
            // rest of the left run shifts one place right, and it drops in at lowIndex. Example
            // [1,3|2,4]: 1<=2 advances, 3>2 moves 2 in to give [1,2,3,4], then 3<=4 advances and
            // the left run is used up. Each shift is linear, so the worst case is O(n²).
            while (lowIndex <= offsetLeft && offsetRight <= highIndex)
            {
                // Taking the left element on a tie keeps equal elements in their original order,
                // which makes the sort stable.
                if (comparer.Compare(list[lowIndex], list[offsetRight]) <= 0)
                    lowIndex++;
                else
                {
                    var temp = list[offsetRight];
                    for (var i = offsetRight - 1; i >= lowIndex; i--)
                        list[i + 1] = list[i];
                    list[lowIndex] = temp;
                    lowIndex++;
                    offsetLeft++;
                    offsetRight++;
                }
            }
        }

        public static void Sort<T>(IList<T> list) where T: IComparable<T>
        {
            // An empty list passes highIndex -1, and the lowIndex >= highIndex test returns at
            // once.
            Sort(list, 0, list.Count - 1, Comparer<T>.Default);
        }

        public static void Sort<T>(IList<T> list, IComparer<T> comparer)
        {
            Sort(list, 0, list.Count - 1, comparer);
        }
    }
}
