using System.Text;

namespace TorviNex.Utils
{
    public static class StringBuilderExtensions
    {
        public static StringBuilder Append(this StringBuilder builder, params string[] values)
        {
            return builder.AppendJoin(string.Empty, values);
        }

        public static StringBuilder AppendLine(this StringBuilder builder, params string[] values)
        {
            return builder.AppendJoin(string.Empty, values).AppendLine();
        }

        public static StringBuilder AppendX(this StringBuilder builder, string value, int count)
        {
            for (int i = 0; i < count; i++)
                builder.Append(value);

            return builder;
        }
    }
}
