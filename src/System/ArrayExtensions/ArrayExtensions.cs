/*
 * Visits every element index of an array of any rank, passing the array and the current index to
 * the callback. Empty arrays call nothing.
 */
using System;

namespace System.ArrayExtensions {
    public static class ArrayExtensions {

        public static void ForEach(this Array array, Action<Array, int[]> action) {
            if (array.LongLength == 0)
                return;
            ArrayTraverse walker = new ArrayTraverse(array);
            do action(array, walker.Position);
            while (walker.Step());
        }
    }

    internal class ArrayTraverse {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array) {
            maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i) {
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        /// <summary>
        /// The first dimension changes fastest, and lower dimensions reset on carry. For a 2x3
        /// array: [0,0], [1,0], [0,1], [1,1], [0,2], [1,2]. The same Position array is reused
        /// between calls.
        /// </summary>
        public bool Step() {
            for (int i = 0; i < Position.Length; ++i) {
                if (Position[i] < maxLengths[i]) {
                    Position[i]++;
                    for (int j = 0; j < i; j++) {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }

}
