/*
 * Sorts the RaycastHit entries from left to right inclusive, in place and by ascending distance.
 * It partitions around the middle element's distance, then recurses into each side that still has
 * at least two elements.
 */
using UnityEngine;

public static class QuickSort
{
    public static void QuickSortArray(ref RaycastHit[] array, int left, int right)
    {
        // A null array, an array shorter than two, a negative left, or a range with fewer than two
        // elements is returned untouched.
        if (array == null || array.Length < 2 || right <= left || right < 1 || left < 0 || (right - left < 1))
        {
            return;
        }

        var i = left;
        var j = right;

        var pivot = array[(i + j) / 2].distance;

        do
        {
            while (i < right && array[i].distance < pivot)
            {
                i++;
            }

            while (j > left && array[j].distance > pivot)
            {
                j--;
            }

            // Swapping and then moving both indices past the swapped pair ensures the loop
            // progresses even when both stop on pivot-equal values.
            if (i <= j)
            {
                var temp = array[i];
                array[i++] = array[j];
                array[j--] = temp;
            }
        } while (i < j);

        if (left < j)
        {
            QuickSortArray(ref array, left, j);
        }

        if (i < right)
        {
            QuickSortArray(ref array, i, right);
        }
    }
}
