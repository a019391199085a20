using System;
using System.ComponentModel;
using System.Reflection;

namespace TorviNex.Utils
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's [Description], else its name.
        /// </summary>
        public static string Description(this Enum value)
        {
            string name = value.ToString();
            return value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }
    }
}
