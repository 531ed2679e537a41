/*
 * Adds a ForEach extension for any sequence, which ArmouryService uses to visit its requesters.
 */
using System;
using System.Collections.Generic;

namespace HeadCounter.Armourer.Base
{
    static class Helpers
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> func)
        {
            foreach (var item in source)
            {
                func(item);
            }
        }
    }
}
