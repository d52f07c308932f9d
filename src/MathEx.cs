/*
 * Returns the largest or smallest of a first value and any further values, comparing with
 * IComparable.CompareTo.
 */
using System;
using System.Diagnostics;
using Debug = System.Diagnostics.Debug;

namespace daldenia.PSResourceLib
{
    static class MathEx
    {
        public static T Max<T>(T p1, params T[] args)
            where T : System.IComparable
        {
            T p = p1;
            if (args != null)
            {
                foreach (T item in args)
                {
                    // The strict comparison keeps the earliest of equal values; a null args array
                    // returns p1.
                    if (item.CompareTo(p) > 0) p = item;
                }
            }
            return p;
        }

        public static T Min<T>(T p1, params T[] args)
            where T : System.IComparable
        {
            T p = p1;
            if (args != null)
            {
                foreach (T item in args)
                {
                    if (item.CompareTo(p) < 0) p = item;
                }
            }
            return p;
        }
    }
}
