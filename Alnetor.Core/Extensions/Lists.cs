/*
 * Shallow-copies a list into a new List, so adding or removing items in the copy leaves the source
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alnetor.Core.Extensions
{
    public static class Lists
    {
        public static List<TType> GetCopy<TType>(this List<TType> source)
        {
            // A null source yields null, not an empty list.
            if (source == null)
            {
                return source;
            }
            
            TType[] copy;
            copy = new TType[source.Count];
            source.CopyTo(0, copy, 0, copy.Length);
            return copy.ToList();
        }
    }
}
