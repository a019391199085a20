using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TorviNex.StaticServices
{
    public static class Extensions
    {
        public static StringBuilder Append(StringBuilder builder, string[] values)
        {
            return builder.AppendJoin(string.Empty, values);
        }

        /// <summary>
        /// The spaces left and right of a text of <paramref name="length"/> centred in a column of <paramref name="size"/>.
        /// </summary>
        public static (int Left, int Right) DevideSpace(int size, int length)
        {
            int space = Math.Max(size - length, 0);
            return (space / 2, space - space / 2);
        }

        public static int MaxLenghtKey<TValue>(IDictionary<string, TValue> dictionary)
        {
            return dictionary.Count == 0 ? 0 : dictionary.Keys.Max(key => key.Length);
        }
    }
}
