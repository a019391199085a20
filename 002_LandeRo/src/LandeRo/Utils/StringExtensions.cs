using System;

namespace LandeRo.Utils
{
    public static class StringExtensions
    {
        public static string ReplaceFirst(this string text, string oldValue, string newValue, StringComparison comparisonType)
        {
            var index = text.IndexOf(oldValue, comparisonType);
            return index < 0 ? text : text.Remove(index, oldValue.Length).Insert(index, newValue);
        }
    }
}
