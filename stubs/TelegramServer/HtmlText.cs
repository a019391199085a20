// Stand-in for the Telegram Bot API server: turns text sent with parse_mode HTML into plain text and entities.
using System.Globalization;
using System.Text;
using Telegram.Bot.Types;
using Telegram.Bot.Types.Enums;

namespace TelegramServer;

public static class HtmlText
{
    public static string Parse(string html, List<MessageEntity> entities)
    {
        var text = new StringBuilder();
        var open = new Stack<(string Name, int Start, MessageEntity Entity)>();
        int i = 0;
        while (i < html.Length)
        {
            char c = html[i];
            if (c == '&')
            {
                i = Decode(html, i, text);
                continue;
            }
            if (c != '<')
            {
                text.Append(c);
                i++;
                continue;
            }
            int end = html.IndexOf('>', i);
            if (end < 0)
                throw Bad($"Unclosed start tag at byte offset {ByteOffset(html, i)}");
            string tag = html.Substring(i + 1, end - i - 1);
            if (tag.StartsWith('/'))
            {
                string name = tag[1..].Trim().ToLowerInvariant();
                if (open.Count == 0)
                    throw Bad($"Unexpected end tag at byte offset {ByteOffset(html, i)}");
                var top = open.Pop();
                if (top.Name != name)
                    throw Bad($"Unmatched end tag at byte offset {ByteOffset(html, i)}, expected \"</{top.Name}>\", found \"</{name}>\"");
                if (text.Length > top.Start)
                {
                    top.Entity.Offset = top.Start;
                    top.Entity.Length = text.Length - top.Start;
                    entities.Add(top.Entity);
                }
            }
            else
            {
                int nameEnd = tag.IndexOfAny([' ', '\t', '\r', '\n']);
                string name = (nameEnd < 0 ? tag : tag[..nameEnd]).ToLowerInvariant();
                open.Push((name, text.Length, Entity(name, html, i)));
            }
            i = end + 1;
        }
        if (open.Count > 0)
            throw Bad($"Can't find end tag corresponding to start tag \"{open.Peek().Name}\"");
        entities.Sort((a, b) => a.Offset != b.Offset ? a.Offset.CompareTo(b.Offset) : b.Length.CompareTo(a.Length));
        return text.ToString();
    }

    private static MessageEntity Entity(string name, string html, int at)
    {
        MessageEntityType type;
        switch (name)
        {
            case "b":
                type = MessageEntityType.Bold;
                break;
            case "code":
                type = MessageEntityType.Code;
                break;
            default:
                throw Bad($"Unsupported start tag \"{name}\" at byte offset {ByteOffset(html, at)}");
        }
        return new MessageEntity { Type = type };
    }

    private static int Decode(string html, int at, StringBuilder text)
    {
        int end = html.IndexOf(';', at);
        if (end > at + 1 && end - at <= 10)
        {
            string name = html.Substring(at + 1, end - at - 1);
            string decoded = name switch
            {
                "lt" => "<",
                "gt" => ">",
                "amp" => "&",
                "quot" => "\"",
                _ when name.StartsWith("#x") => Character(name[2..], NumberStyles.AllowHexSpecifier),
                _ when name.StartsWith('#') => Character(name[1..], NumberStyles.None),
                _ => null
            };
            if (decoded != null)
            {
                text.Append(decoded);
                return end + 1;
            }
        }
        text.Append('&');
        return at + 1;
    }

    private static string Character(string digits, NumberStyles style)
    {
        if (!int.TryParse(digits, style, null, out int code) || code > 0x10FFFF || code is >= 0xD800 and <= 0xDFFF)
            return null;
        return char.ConvertFromUtf32(code);
    }

    private static int ByteOffset(string html, int at) => Encoding.UTF8.GetByteCount(html.AsSpan(0, at));

    private static BotApiException Bad(string reason) => BotApiException.BadRequest("can't parse entities: " + reason);
}
