/*
 * Splits a list into consecutive fixed-size groups, in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZallaTo.OfsOutlookAddin.Domain.Utils
{
    public class ArrayUtils
    {
        public static T[][] ConvertListToJaggedArray<T>(List<T> list, int ElementCount = 1)
        {
            // Example: 5 items with ElementCount 2 gives Ceiling(2.5) = 3 groups sized 2, 2, 1;
            // only the last can be shorter. An empty list gives an empty outer array.
            int arraySize = (int)Math.Ceiling(1.0 * list.Count / ElementCount);
            T[][] jaggedArray = new T[arraySize][];

            foreach (var (element, index) in list.Select((element, index) => (element, index)))
            {
                int chunk = index / ElementCount;
                int chunkIndex = index % ElementCount;

                if (chunkIndex == 0)
                {
                    // Each group is allocated when its first element arrives.
                    jaggedArray[chunk] =
                        new T[(chunk == arraySize - 1) && list.Count % ElementCount > 0 ? list.Count % ElementCount : ElementCount];
                }
                jaggedArray[chunk][chunkIndex] = element;
            }
            return jaggedArray;
        }
    }
}
