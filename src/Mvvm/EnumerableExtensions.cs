using System.Collections.Generic;
using System.Linq;

namespace Mvvm
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// A random element of the sequence, or the default value when it is empty.
        /// </summary>
        public static T Random<T>(this IEnumerable<T> source)
        {
            List<T> items = source.ToList();
            if (items.Count == 0)
                return default(T);
            return items[UnityEngine.Random.Range(0, items.Count)];
        }
    }
}
