/*
 * Gives enum members their DescriptionAttribute text when present and their name otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace PcProtLibrary
{
    public static class EnumExtensions
    {
        public static string[] GetDisplayNames(this Enum enumeration)
        {
            return GetDisplayNames(enumeration.GetType());
        }

        /// <summary>
        /// A value matching no single member, such as combined flags or an undefined number,
        /// returns ToString's text.
        /// </summary>
        public static string ToDescription(this Enum enumeration)
        {
            Type type = enumeration.GetType();
            MemberInfo[] memInfo = type.GetMember(enumeration.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            return enumeration.ToString();
        }

        /// <summary>
        /// Follows Enum.GetNames order, sorted by value like Enum.GetValues, which EnumToList
        /// relies on; a non-enum type throws ArgumentException.
        /// </summary>
        public static string[] GetDisplayNames(Type enumType)
        {
            var list = new List<string>();

            var enumNames = Enum.GetNames(enumType);
            foreach (var name in enumNames)
            {
                var memInfo = enumType.GetField(name);
                var atrs = memInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (atrs != null && atrs.Length > 0)
                {
                    list.Add(((DescriptionAttribute)atrs[0]).Description);
                }
                else
                {
                    list.Add(name);
                }
            }
            return list.ToArray();
        }
    }
}
