/*
 * Turns an enum type into display name and value pairs.
 */
using System;
using System.Collections.Generic;

namespace PcProtLibrary
{
    [Serializable]
    public class EnumUtils
    {
        [Serializable]
        public class NameValue<T>
        {
            public string Name { get; set; }
            public T Value { get; set; }
        }

        /// <summary>
        /// Pairs names and values by index; an enum with no members returns null, not an empty
        /// list.
        /// </summary>
        public static List<NameValue<T>> EnumToList<T>()
        {
            var values = (T[])Enum.GetValues(typeof(T));
            var names = EnumExtensions.GetDisplayNames(typeof(T));

            List<NameValue<T>> list = null;
            for (var i = 0; i < values.Length; i++)
            {
                if (list == null)
                    list = new List<NameValue<T>>();

                list.Add(new NameValue<T>() { Name = names[i], Value = values[i] });
            }
            return list;
        }
    }
}
