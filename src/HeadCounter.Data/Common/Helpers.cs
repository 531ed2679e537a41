/*
 * Extension helpers: ForEach runs an action on each element in order, and TryParse turns numeric
 * text into an enum value of type T only when that number is a defined member.
 */
using System;
using System.Collections.Generic;

namespace ZentaRen.HeadCounter.Data.Common
{
    public static class Helpers
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> func)
        {
            foreach (var element in source)
            {
                func(element);
            }
        }

        public static bool TryParse<T>(this Enum theEnum, string value, out T parsedValue)
        {
            parsedValue = default(T);
            int intval;

            // Only integer text gets past here; a member name such as "Active" returns false and
            // leaves parsedValue at default(T).
            if (int.TryParse(value, out intval))
            {
                if (Enum.IsDefined(typeof(T), intval))
                {
                    parsedValue = (T)(object)intval;
                    return true;
                }
            }

            return false;
        }
    }
}
