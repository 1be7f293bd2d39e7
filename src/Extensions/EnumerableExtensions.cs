using System.Collections.Generic;

namespace TelneMex.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The first index at or after <paramref name="start"/> whose element compares equal to
        /// <paramref name="item"/>, else -1.
        /// </summary>
        public static int FindIndex(this IEnumerable<string> source, int start, string item, IComparer<string> comparer)
        {
            int index = 0;
            foreach (var element in source)
            {
                if (index >= start && comparer.Compare(item, element) == 0)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
